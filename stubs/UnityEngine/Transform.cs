// Stands in for UnityEngine.Transform and RectTransform: the parent/child tree of GameObjects
// with a position (world position = parent's position + localPosition; no rotation or scale math).
// Every GameObject's transform here is a RectTransform.
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = new Vector3(1, 1, 1);

        internal Transform()
        {
        }

        public Transform parent
        {
            // This is read-only here. Unity's parent also has a setter that acts as
            // SetParent(value).
            get { return m_Parent; }
        }

        public int childCount { get { return children.Count; } }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (child.gameObject.m_Name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (m_Parent != null) m_Parent.children.Remove(this);
            m_Parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
                Engine.SetAsset(gameObject, parent.gameObject.isAsset);
            }
            if (worldPositionStays) position = world;
            Engine.Refresh(gameObject);
        }

        public void SetAsFirstSibling()
        {
            // A root keeps its place here, while Unity reorders it among the scene's roots.
            if (m_Parent == null) return;
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            if (m_Parent == null) return;
            m_Parent.children.Remove(this);
            m_Parent.children.Add(this);
        }

        // Like Unity's: walks the children by index, live (a child moved away during the loop shifts the rest).
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta;
    }
}
