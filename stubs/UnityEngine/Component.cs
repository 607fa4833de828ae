// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour: a part of a GameObject.
// MonoBehaviour's Awake/OnEnable/Start/Update/OnDisable/OnDestroy and its coroutines are run
// by StandIn.Engine, the way the Unity player loop runs them.
using System.Collections;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.transform; } }

        public string tag
        {
            get { return go.tag; }
            // Any string is stored as the tag in this stub, while Unity throws for a tag that is
            // not defined in the project.
            set { go.tag = value; }
        }

        /// <summary>
        /// Asking for a missing component of a stub type adds a blank one here (see GameObject),
        /// where Unity returns null.
        /// </summary>
        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Engine.WakeBehaviour(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal int lastFrame;
        internal double until;
        internal Coroutine waitFor;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
