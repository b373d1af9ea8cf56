// Part of the Unity engine stand-in: MonoBehaviour, the base of the game's scripts: its callbacks
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) are found by name, as Unity does,
// and it starts coroutines and delayed invokes run by the PlayerLoop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        /// <summary>OnEnable was called and OnDisable not since.</summary>
        internal bool _live;

        internal override void OnHierarchyActivated()
        {
            if (!_awoken)
            {
                _awoken = true;
                PlayerLoop.Register(this);
                Callbacks.Call(this, "Awake");
                if (_destroyed || !gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (enabled)
            {
                Enabled();
            }
        }

        internal override void OnHierarchyDeactivated()
        {
            Disabled();
            PlayerLoop.StopCoroutines(this, null);
        }

        internal override void Enabled()
        {
            if (_awoken && !_live)
            {
                _live = true;
                Callbacks.Call(this, "OnEnable");
            }
        }

        internal override void Disabled()
        {
            if (_live)
            {
                _live = false;
                Callbacks.Call(this, "OnDisable");
            }
        }

        internal override void TearDown(bool wasActive)
        {
            Disabled();
            if (_awoken)
            {
                Callbacks.Call(this, "OnDestroy");
            }
            PlayerLoop.StopCoroutines(this, null);
            PlayerLoop.CancelInvokes(this, null);
            PlayerLoop.Unregister(this);
            _destroyed = true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            return PlayerLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Callbacks.Find(GetType(), methodName, value == null ? -1 : 1);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            IEnumerator routine = (IEnumerator)method.Invoke(this, args);
            return PlayerLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            PlayerLoop.StopCoroutine(this, c => c.Root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            PlayerLoop.StopCoroutine(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoop.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            PlayerLoop.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.CancelInvokes(this, methodName);
        }

        public bool IsInvoking()
        {
            return PlayerLoop.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return PlayerLoop.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
