// Stands in for the copying inside UnityEngine.Object.Instantiate: a GameObject tree is cloned
// with new components of the same types, and the fields Unity serializes are copied (public or
// [SerializeField], not static/readonly/[NonSerialized]); references into the cloned tree point
// at the clones, other references stay; lists/arrays are new; [Serializable] plain classes are
// deep-copied; a UnityEvent listener bound to an object of the tree is bound to its clone. A
// ScriptableObject (or other asset) is cloned by the same field copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static UnityEngine.Object Clone(UnityEngine.Object original, Vector3? position = null)
        {
            if (original is GameObject g) return CloneTree(g, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), position);
            if (original is Component c)
            {
                Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CloneTree(c.gameObject, map, position);
                return (Component)map[c];
            }
            UnityEngine.Object copy = (UnityEngine.Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.m_Name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject root, Dictionary<object, object> map, Vector3? position)
        {
            List<(object, object)> pairs = new List<(object, object)>();
            GameObject clone = CopyNode(root, null, map, pairs);
            foreach ((object from, object to) in pairs) CopyFields(from, to, map);
            clone.m_Name = root.name + "(Clone)";
            clone.transform.position = position ?? root.transform.position;
            Engine.Refresh(clone);
            return clone;
        }

        static GameObject CopyNode(GameObject g, GameObject parent, Dictionary<object, object> map, List<(object, object)> pairs)
        {
            GameObject clone = new GameObject(g.name, false);
            clone.tag = g.tag;
            clone.activeSelfFlag = g.activeSelfFlag;
            map[g] = clone;
            foreach (Component c in g.components)
            {
                Component copy = c is Transform ? clone.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) clone.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            if (parent != null)
            {
                clone.transform.m_Parent = parent.transform;
                parent.transform.children.Add(clone.transform);
            }
            foreach (Transform child in g.transform.children) CopyNode(child.gameObject, clone, map, pairs);
            return clone;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null reference stays null here, while Unity's serializer gives a null field of a
            // [Serializable] class or list type a new empty instance in the clone.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is UnityEngine.Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            // Delegate fields are copied and rebound to the clone when their target is in the
            // tree; Unity does not serialize delegates, so Instantiate copies none.
            if (v is Delegate d) return d.Target != null && map.TryGetValue(d.Target, out object to) ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) copy.Add(CopyValue(e, map));
                return copy;
            }
            // Unity stops nesting [Serializable] classes at a depth of ten; this copy has no such
            // limit.
            object inst = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, inst, map);
            return inst;
        }

        // The fields Unity would serialize on this type (and its bases).
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            cached = Array.FindAll(Engine.SerializedFields(type), f => Serializable(f.FieldType));
            fieldCache[type] = cached;
            return cached;
        }

        static bool Serializable(Type t)
        {
            // Any value type passes here, even a struct without [Serializable], which Unity leaves
            // uncopied.
            if (t.IsValueType || t == typeof(string)) return true;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }
    }
}
