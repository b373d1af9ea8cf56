using System;
using System.Collections.Generic;

namespace GalsaNia.Unity.AnimationSystem.Config
{
    /// <summary>
    /// One animation an <see cref="AutoAnimationController"/> can play: its name (the clip's), the visual
    /// state it idles in (empty for an animation played on request only), its length when no clip gives
    /// it, its events and its properties.
    /// </summary>
    [Serializable]
    public class AutoAnimationAnimConfig
    {
        public int Id;
        public string Name;
        public string State;
        public float Length;
        public List<AnimationEventConfig> Events = new List<AnimationEventConfig>();
        public AnimationProperties Properties = new AnimationProperties();

        public override string ToString()
        {
            return Name;
        }
    }
}
