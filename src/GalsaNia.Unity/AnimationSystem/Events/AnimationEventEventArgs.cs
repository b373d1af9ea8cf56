/*
 * Carries one animation event to EventHandler subscribers; EventConfig reaches straight to the
 * event's configured type, time and properties.
 */
using System;
using GalsaNia.Unity.AnimationSystem.Config;

namespace GalsaNia.Unity.AnimationSystem.Events
{
    public class AnimationEventEventArgs : EventArgs
    {
        public AnimationEventEventArgs(AnimationEvent animationEvent)
        {
            Event = animationEvent;
        }

        public AnimationEvent Event { get; private set; }

        public AnimationEventConfig EventConfig
        {
            get { return Event.Config; }
        }
    }
}
