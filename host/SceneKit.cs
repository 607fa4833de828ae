// Small helpers the scene builders share: scene objects, named children and prefabs.
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class SceneKit
{
    /// <summary>A GameObject under parent (or at the scene root).</summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A GameObject under parent holding one component of type T.</summary>
    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    /// <summary>A button with the listener the scene's inspector would hold.</summary>
    public static Button Button(Transform parent, string name, UnityAction click, bool active = true)
    {
        Button b = Add<Button>(name, parent, active);
        b.onClick.AddListener(click);
        return b;
    }

    /// <summary>The child at a path like "a/b/c" under root, made where missing.</summary>
    public static Transform Path(Transform root, string path)
    {
        foreach (string part in path.Split('/'))
        {
            Transform next = root.Find(part);
            root = next != null ? next : Obj(part, root).transform;
        }
        return root;
    }

    /// <summary>A prefab: a GameObject outside the scene that Instantiate clones.</summary>
    public static GameObject Prefab(string name)
    {
        GameObject go = Engine.NewAsset(name);
        Prefabs.Add(go);
        return go;
    }

    /// <summary>Prefabs made since the host last cleared the list (it applies data and blanks to them).</summary>
    public static readonly System.Collections.Generic.List<GameObject> Prefabs = new System.Collections.Generic.List<GameObject>();
}
