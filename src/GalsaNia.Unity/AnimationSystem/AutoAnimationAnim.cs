using GalsaNia.Unity.AnimationSystem.Config;
using UnityEngine;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// One animation of a controller: its configuration and its clip once loaded.
    /// </summary>
    public class AutoAnimationAnim
    {
        public AutoAnimationAnim(AutoAnimationAnimConfig config, AnimationClip clip)
        {
            Config = config;
            Clip = clip;
        }

        public AutoAnimationAnimConfig Config { get; private set; }

        public AnimationClip Clip { get; private set; }
    }
}
