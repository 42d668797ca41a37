// Stands in for UnityEngine.Events (UnityAction delegates and UnityEvent) of the Unity engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Holds the listeners added at run time. They are not serialized, so a cloned object's event starts empty,
    /// as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> _listeners;

        protected void AddDelegate(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            if (_listeners == null)
            {
                _listeners = new List<Delegate>();
            }
            _listeners.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            if (_listeners == null || call == null)
            {
                return;
            }
            int index = _listeners.LastIndexOf(call);
            if (index >= 0)
            {
                _listeners.RemoveAt(index);
            }
        }

        /// <summary>
        /// The listeners at the moment of the call, so listeners may add or remove others while invoked. As in Unity,
        /// a listener whose target is a destroyed Object is not called.
        /// </summary>
        protected Delegate[] Snapshot()
        {
            return _listeners == null ? new Delegate[0] : _listeners.FindAll(call => !(call.Target is Object target) || target != null).ToArray();
        }

        public void RemoveAllListeners()
        {
            _listeners?.Clear();
        }

        /// <summary>A listener wired in the inspector: an object and a method name, serialized with the event.</summary>
        [Serializable]
        private class PersistentCall
        {
            public Object Target;
            public string MethodName;
        }

        [SerializeField]
        private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        /// <summary>
        /// Stand-in only: wires a listener as the inspector does, so Instantiate carries it to the clone's own object.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            _persistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName });
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in _persistentCalls.ToArray())
            {
                if (call.Target != null)
                {
                    call.Target.GetType().GetMethod(call.MethodName, Type.EmptyTypes)?.Invoke(call.Target, null);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0, T1>)call)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0, T1, T2, T3>)call)(arg0, arg1, arg2, arg3);
            }
        }
    }
}
