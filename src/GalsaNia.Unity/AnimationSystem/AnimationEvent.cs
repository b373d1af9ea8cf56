using GalsaNia.Unity.AnimationSystem.Config;

namespace GalsaNia.Unity.AnimationSystem
{
    /// <summary>
    /// An event of an animation reached while it plays: which controller, which animation, which event.
    /// </summary>
    public class AnimationEvent
    {
        public AnimationEvent(AutoAnimationController controller, AutoAnimationAnimConfig animation, AnimationEventConfig config)
        {
            Controller = controller;
            Animation = animation;
            Config = config;
        }

        public AutoAnimationController Controller { get; private set; }

        public AutoAnimationAnimConfig Animation { get; private set; }

        public AnimationEventConfig Config { get; private set; }
    }
}
