namespace Horde.Game.Behavior
{
    using Vectrics;

    /// <summary>
    /// Counts TimeRemaining down and hands over to the next state once it reaches exactly zero.
    /// </summary>
    public class TemporaryGruntState : GruntState
    {
        public float TimeRemaining;

        /// <summary>
        /// TimeRemaining stays 0, so the first TransitionsTo() call already hands over.
        /// </summary>
        public TemporaryGruntState()
        {
            
        }

        public TemporaryGruntState(float duration)
        {
            TimeRemaining = duration;
        }

        /// <summary>
        /// Stop counting down if we reached zero.
        /// </summary>
        public override void Update(float dt)
        {
            base.Update(dt);

            // A negative value is never counted and never equals zero, so such a state does not
            // expire by time.
            if (TimeRemaining <= 0f)
                return;

            // TransitionsTo() compares against exactly 0, so the countdown depends on Towards
            // landing on 0.
            TimeRemaining = CgMath.Towards(TimeRemaining, 0f, dt);
        }

        /// <summary>
        /// When we as a Grunt state are over, we transition over to the other
        /// state.
        /// </summary>
        public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
        {
            if (TimeRemaining == 0f)
                return new Grunt.StateTransition(Transition, other);

            return base.TransitionsTo(other);
        }
    }
}
