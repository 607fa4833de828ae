// Blank placeholders for what a scene builder and data/ left empty: missing art is a blank.
// A serialized field of a game component (Engine.SerializedFields: public or [SerializeField]) that is still null
// and holds a GameObject, a Transform or an engine/UI component gets a new GameObject named after the
// field, made a child of the component's own object (so it is kept, or cloned, with it) and holding
// that component; a Sprite, AudioClip, Material or TMP_FontAsset field gets a blank asset named after
// the field. The game's own component types, lists and other values are left alone.
using System;
using System.Reflection;
using StandIn;
using TMPro;
using UnityEngine;

static class Blanks
{
    static readonly Type[] AssetTypes = { typeof(Sprite), typeof(AudioClip), typeof(Material), typeof(TMP_FontAsset) };

    /// <summary>Runtime state that starts empty in the scene and that code tests for null.</summary>
    static readonly string[] StartEmpty = { "SkillController.CurrentHighlightedTarget", "UIManager.SpellbookInUse" };

    public static void Fill(Component c)
    {
        if (c == null || IsEngineType(c.GetType())) return;
        foreach (FieldInfo f in Engine.SerializedFields(c.GetType()))
        {
            if (f.GetValue(c) as UnityEngine.Object || Array.IndexOf(StartEmpty, f.DeclaringType.Name + "." + f.Name) >= 0) continue;
            object blank = Blank(f.FieldType, f.Name, c.transform);
            if (blank != null) f.SetValue(c, blank);
        }
    }

    static bool IsEngineType(Type t)
    {
        return t.Assembly == typeof(GameObject).Assembly;
    }

    static object Blank(Type type, string name, Transform owner)
    {
        if (Array.IndexOf(AssetTypes, type) >= 0)
        {
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        bool component = typeof(Component).IsAssignableFrom(type) && IsEngineType(type) && !type.IsAbstract;
        if (type != typeof(GameObject) && !component) return null;
        GameObject go = new GameObject(name);
        go.transform.SetParent(owner, false);
        if (type == typeof(GameObject)) return go;
        if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
        MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type);
        return add.Invoke(go, null);
    }
}
