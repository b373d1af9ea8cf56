using GalsaNia.Core.Resources;
using GalsaNia.Unity.AnimationSystem.Config;
using UnityEngine;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// Hands out the clips of one animated object's animations, loading them on demand.
    /// </summary>
    public interface IAnimationResourceProvider
    {
        bool HasAnimation(AutoAnimationAnimConfig animation);

        AnimationClip GetAnimation(AutoAnimationAnimConfig animation);

        void LoadAnimationAsync(AutoAnimationAnimConfig animation, AnimationLoadedCallback onComplete);
    }
}
