/*
 * Entity module that stores a visitor's target animator state. Jobs such as WaitInQueueJob set its
 * direction and velocity through Override, and VisitorAnimatorController reads it through
 * GetActorAnimatorState.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorMotionModule : IGameEntityModule
    {
        public VisitorAnimatorState _state;

        public VisitorMotionModule()
        {
        }

        public GameEntity Owner {
            get; set;
        }

        public float Velocity {
            get { return _state.Velocity; }
        }

        public VisitorAnimatorState GetActorAnimatorState()
        {
            return _state;
        }

        public void Override(float direction, float velocity)
        {
            _state.Velocity = velocity;
            _state.Direction = direction;
        }
    }
}
