// Stands in for UnityEngine.Events: UnityAction, UnityEvent and UnityEvent<T0>. The listeners are
// serialized as the editor's persistent ones are: Instantiate copies them, and a listener bound to an
// object of the cloned tree is bound to its clone (StandIn/Cloner.cs).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // Calls each listener in order; an exception is printed (as Unity's console does) and the rest still run.
        protected void Raise(params object[] args)
        {
            foreach (Delegate call in listeners.ToArray())
            {
                try
                {
                    call.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    StandIn.Engine.Report(e.InnerException);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void Invoke()
        {
            Raise();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void Invoke(T0 arg0)
        {
            Raise(arg0);
        }
    }
}
