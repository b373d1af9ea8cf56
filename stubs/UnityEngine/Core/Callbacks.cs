// Part of the Unity engine stand-in: finds and calls a script's callbacks by name (public or not,
// declared on the class or a base class), as Unity does (SendMessage: the overload its value fits); an exception
// is logged and the caller goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Callbacks
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int, Type), MethodInfo> Cache = new Dictionary<(Type, string, int, Type), MethodInfo>();

        /// <summary>The most derived method of that name; parameterCount -1: any of 0 or 1 parameter, 0 preferred;
        /// given an argument's type, a method of 1 parameter only if the argument fits it.</summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount, Type argument = null)
        {
            var key = (type, name, parameterCount, argument);
            lock (Cache)
            {
                if (Cache.TryGetValue(key, out MethodInfo cached))
                {
                    return cached;
                }
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count == 1 && argument != null && !m.GetParameters()[0].ParameterType.IsAssignableFrom(argument))
                    {
                        continue;
                    }
                    if (parameterCount == count || (parameterCount == -1 && count <= 1))
                    {
                        if (found == null || count < found.GetParameters().Length)
                        {
                            found = m;
                        }
                    }
                }
            }
            lock (Cache)
            {
                Cache[key] = found;
            }
            return found;
        }

        /// <summary>Calls a parameterless callback; an IEnumerator result is started as a coroutine.</summary>
        internal static void Call(MonoBehaviour target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, 0);
            if (method == null)
            {
                return;
            }
            Run(target, method, null);
        }

        /// <summary>Calls a parameterless callback of an object that is not a script (a ScriptableObject).</summary>
        internal static void CallOn(Object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, 0);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
        }

        /// <summary>SendMessage: calls the method with the value when it takes one (of the overloads, one the value
        /// fits). True when there was a receiver.</summary>
        internal static bool InvokeMessage(MonoBehaviour target, string name, object value)
        {
            MethodInfo method = Find(target.GetType(), name, -1, value?.GetType());
            if (method == null)
            {
                return false;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            Run(target, method, args);
            return true;
        }

        internal static void Run(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target.isActiveAndEnabled)
                {
                    target.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
        }

        /// <summary>Runs any piece of player-loop work, logging an exception instead of letting it out.</summary>
        internal static void Guard(Action action, Object context)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e, context);
            }
        }
    }
}
