namespace GalsaNia.Scripts.Animations
{
    using GalsaNia.Unity.AnimationSystem.Config;

    /// <summary>
    /// Interface implemented by all game entities which want to get informed about animation events.
    /// </summary>
    public interface IAnimationEventListener
    {
        /// <summary>
        /// Process the animation event if the event is targeted to the game entity.
        /// </summary>
        /// <param name="animationEvent">The animation event.</param>
        void OnAnimationEvent(AnimationEventConfig animationEvent);
    }
}
