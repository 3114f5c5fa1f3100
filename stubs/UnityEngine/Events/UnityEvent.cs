// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): runtime listeners are called for real; persistent (inspector) listeners call a parameterless method by name on their target, and Instantiate copies them onto the copy's objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum UnityEventCallState
    {
        Off = 0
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

        // The inspector's listeners: a target object and the name of its parameterless method.
        [Serializable]
        public class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
        }

        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // The editor's part (UnityEventTools.AddPersistentListener): for a scene or prefab the host builds.
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public string GetPersistentMethodName(int index)
        {
            if (index < 0 || index >= m_PersistentCalls.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "No persistent listener at index " + index);
            return m_PersistentCalls[index].m_MethodName;
        }

        // Persistent listeners run first, as in Unity; a destroyed target is skipped.
        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                if (call.m_Target != null)
                    call.m_Target.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(call.m_Target, null);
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
            InvokePersistent();
            foreach (var call in GetDelegates())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (var call in GetDelegates())
                ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent();
            foreach (var call in GetDelegates())
                ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}
