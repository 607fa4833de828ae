/*
 * Keeps one scene-wide DataTablesBattle, set by the first Awake while later copies destroy their
 * GameObject, and returns random entries from its inspector-filled buff and debuff lists, each of
 * which must be non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataTablesBattle : MonoBehaviour
{
    public static DataTablesBattle instance;

    public List<Buff> ListOfBuffs = new List<Buff>();
    public List<Buff> ListOfDebuffs = new List<Buff>();

    void Awake()
    {
        if (instance != null)
        {

            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }

    public Buff GetRandomBuff()
    {
        return ListOfBuffs[Random.Range(0, ListOfBuffs.Count)];
    }

    public Buff GetRandomDebuff()
    {
        return ListOfDebuffs[Random.Range(0, ListOfDebuffs.Count)];
    }
}
