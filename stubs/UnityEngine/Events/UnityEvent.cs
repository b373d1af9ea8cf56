// Part of the Unity engine stand-in: UnityEvent and UnityAction, the callbacks of UI controls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        /// <summary>The same kind of event with no listeners (Instantiate does not copy runtime listeners).</summary>
        internal UnityEventBase CloneWithoutListeners()
        {
            return (UnityEventBase)Activator.CreateInstance(GetType(), true);
        }

        /// <summary>Calls each listener; one that throws is logged and the others still run.</summary>
        protected static void Raise<TDelegate>(List<TDelegate> listeners, Action<TDelegate> call)
        {
            foreach (TDelegate listener in listeners.ToArray())
            {
                try
                {
                    call(listener);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Only listeners added at runtime are kept and called. Unity's UnityEvent also calls
        /// persistent listeners set up in the Inspector, and this stub has no place for them.
        /// </summary>
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.Remove(call);
        }

        public void Invoke()
        {
            Raise(_listeners, l => l());
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _listeners.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            Raise(_listeners, l => l(arg0));
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        private readonly List<UnityAction<T0, T1>> _listeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            _listeners.Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            Raise(_listeners, l => l(arg0, arg1));
        }
    }
}
