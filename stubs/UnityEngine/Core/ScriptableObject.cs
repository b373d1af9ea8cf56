// Part of the Unity engine stand-in: ScriptableObject, a data object of the game's own (Awake and OnEnable
// are called when it is created).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            Callbacks.CallOn(instance, "Awake");
            Callbacks.CallOn(instance, "OnEnable");
            return instance;
        }
    }
}
