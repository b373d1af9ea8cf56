using GalsaNia.Unity.AnimationSystem.Config;
using UnityEngine;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// Shows the animations an <see cref="AutoAnimationController"/> plays; the controller keeps their time.
    /// </summary>
    public interface IAnimationPlayer
    {
        /// <summary>The animation shown, null while none is.</summary>
        AutoAnimationAnimConfig CurrentAnimation { get; }

        bool InputRequired { get; }

        void Play(AutoAnimationAnimConfig animation, AnimationClip clip, bool crossFade);

        void Stop();
    }
}
