using System;
using UnityEngine;

namespace GalsaNia.Unity.AnimationSystem.Events
{
    /// <summary>
    /// Sits next to an <see cref="AutoAnimationController"/>, which hands it each event its animations reach.
    /// </summary>
    public class AnimationEventProvider : MonoBehaviour, IAnimationEventProvider
    {
        public event EventHandler<AnimationEventEventArgs> AnimationEvent;

        public void Raise(GalsaNia.Unity.AnimationSystem.AnimationEvent animationEvent)
        {
            var handler = AnimationEvent;
            if (handler != null)
            {
                handler(this, new AnimationEventEventArgs(animationEvent));
            }
        }
    }
}
