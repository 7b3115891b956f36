// Stand-in for the Unity engine (not Unity's code): UnityEvent and UnityAction with run-time listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>();

        internal void Add(Delegate call)
        {
            if (call != null) calls.Add(call);
        }

        internal void Remove(Delegate call) => calls.RemoveAll(c => c.Equals(call));

        public void RemoveAllListeners() => calls.Clear();

        // Listeners added or removed during Invoke count from the next Invoke. A listener whose target is a
        // destroyed UnityEngine.Object is skipped, as Unity does.
        internal IEnumerable<Delegate> Calls()
        {
            foreach (Delegate call in calls.ToArray())
                if (!(call.Target is Object o && o.m_Destroyed)) yield return call;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (Delegate call in Calls()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls()) ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in Calls()) ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
