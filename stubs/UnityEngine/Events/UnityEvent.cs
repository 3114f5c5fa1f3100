// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): runtime listeners are called for real; there are no persistent (inspector) listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners belong to this instance only: a copy made by Instantiate starts without them, as in Unity.
        [NonSerialized] List<Delegate> m_Calls;
        [NonSerialized] UnityEventBase m_CallsOwner;

        List<Delegate> m_Listeners
        {
            get
            {
                if (m_Calls == null || !ReferenceEquals(m_CallsOwner, this))
                {
                    m_Calls = new List<Delegate>();
                    m_CallsOwner = this;
                }
                return m_Calls;
            }
        }

        public int GetPersistentEventCount()
        {
            return 0;
        }

        public string GetPersistentMethodName(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "No persistent listener at index " + index);
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        protected void AddDelegate(Delegate call)
        {
            if (call != null)
                m_Listeners.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            m_Listeners.RemoveAll(d => d.Equals(call));
        }

        protected Delegate[] GetDelegates()
        {
            return m_Listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (var call in GetDelegates())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in GetDelegates())
                ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in GetDelegates())
                ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
