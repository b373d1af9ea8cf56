using System;

namespace GalsaNia.Unity.AnimationSystem.Config
{
    /// <summary>
    /// An event of an animation: its type ("attachment", "sfx", "hit"...), the time into the animation it
    /// comes at, and its properties.
    /// </summary>
    [Serializable]
    public class AnimationEventConfig
    {
        public string Type;
        public float Time;
        public AnimationProperties Properties = new AnimationProperties();

        public T GetPropertyValue<T>(string name, T defaultValue)
        {
            return Properties.GetProperty(name, defaultValue);
        }
    }
}
