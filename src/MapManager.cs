using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Holds the battle arenas. Each map has its collision tilemap at the same index in
/// CollideTilemaps.
/// </summary>
public class MapManager : MonoBehaviour
{
    public static MapManager instance;

    public List<GameObject> Maps = new List<GameObject>();
    public List<Tilemap> CollideTilemaps = new List<Tilemap>();

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Picks one map at random, shows only that one and hands its collision tilemap to
    /// BattleProcessor, which reads it in CheckTiles.
    /// </summary>
    public void StartMap()
    {
        int ActiveMap = Random.Range(0, Maps.Count);
        for (int i = 0; i < Maps.Count; i++)
        {
            Maps[i].SetActive(i == ActiveMap);
        }
        BattleProcessor.instance.CollideTilemap = CollideTilemaps[ActiveMap];
    }
}
