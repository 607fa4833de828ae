/*
 * Keeps a single MainMenuBar across scene loads: the first instance is stored and kept, and later
 * ones destroy their own object.
 */
using UnityEngine;

public class MainMenuBar : MonoBehaviour
{
    public static MainMenuBar instance;


    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
        }
    }

}
