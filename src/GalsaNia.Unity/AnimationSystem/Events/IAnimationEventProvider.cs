using System;

namespace GalsaNia.Unity.AnimationSystem.Events
{
    /// <summary>
    /// Tells of the events the animations of an object reach.
    /// </summary>
    public interface IAnimationEventProvider
    {
        event EventHandler<AnimationEventEventArgs> AnimationEvent;
    }
}
