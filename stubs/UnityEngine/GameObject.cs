// Stands in for UnityEngine.GameObject: a named, tagged node holding components, with an
// active flag; its transform (always a RectTransform here) places it in the parent/child tree.
// New GameObjects go into the current scene (see StandIn.Engine); prefab assets are kept out of it.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;
        internal bool dontDestroy;
        internal Transform m_Transform;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            m_Name = name;
            isAsset = asset;
            Engine.objects.Add(this);
            // Every object gets a RectTransform in this stub, while Unity gives a new GameObject a
            // plain Transform.
            m_Transform = new RectTransform();
            Attach(m_Transform);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Engine.components.Add(c);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfFlag) return false;
                }
                return true;
            }
        }

        internal bool InScene { get { return !isAsset && !destroyed; } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb) Engine.WakeBehaviour(mb);
            return c;
        }

        /// <summary>
        /// A missing component of a non-abstract type from this stub assembly is added blank when
        /// asked for, so GetComponent, GetComponentInChildren and GetComponentInParent give no null
        /// for it, unlike Unity, which returns null.
        /// </summary>
        internal static bool MadeBlankOnAsk(Type t)
        {
            return t.Assembly == typeof(GameObject).Assembly && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract;
        }

        internal T Own<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public T GetComponent<T>()
        {
            T found = Own<T>();
            if (found == null && MadeBlankOnAsk(typeof(T))) found = (T)(object)AddComponent(typeof(T));
            return found;
        }

        public T GetComponentInChildren<T>()
        {
            T found = FindInChildren<T>(this, true);
            if (found == null && MadeBlankOnAsk(typeof(T))) found = (T)(object)AddComponent(typeof(T));
            return found;
        }

        internal static T FindInChildren<T>(GameObject g, bool self)
        {
            if (self || g.activeSelfFlag)
            {
                T found = g.Own<T>();
                if (found != null) return found;
                foreach (Transform child in g.m_Transform.children)
                {
                    if (!child.gameObject.activeSelfFlag) continue;
                    found = FindInChildren<T>(child.gameObject, false);
                    if (found != null) return found;
                }
            }
            return default;
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                T found = t.gameObject.Own<T>();
                if (found != null) return found;
            }
            if (MadeBlankOnAsk(typeof(T))) return (T)(object)AddComponent(typeof(T));
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.objects)
            {
                if (g.InScene && g.m_Name == name && g.activeInHierarchy) return g;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject g in Engine.objects)
            {
                if (g.InScene && g.tag == tag && g.activeInHierarchy) found.Add(g);
            }
            return found.ToArray();
        }
    }
}
