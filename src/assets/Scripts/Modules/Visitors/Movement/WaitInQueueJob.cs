/*
 * Path job that joins a queued action spot, walks the visitor to its place in the queue and moves
 * it forward as the queue advances. It runs the spot's action once the spot allows this visitor.
 * Joining happens in the constructor, and if the spot does not accept the visitor the job is
 * forced done at once. The spot calls back OnActionDone when the action finishes, which subclasses
 * override.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.PathNetwork;


using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Visitors.Movement
{
    public class WaitInQueueJob : FindPathJob
    {
        protected QueuedActionSpot _actionSpot;
        protected GameEntity _visitor;
        private bool _waiting;
        private bool _arrived;
        private bool _done;

        /// <summary>
        /// The first walk target is the spot's PosInQueue, read before this visitor is enqueued.
        /// </summary>
        public WaitInQueueJob(QueuedActionSpot spot, GameEntity visitor) : base(GetMoveTarget(spot), MoveSpeed.Walk,null,spot.OwnerPos)
        {
            _visitor = visitor;
            _actionSpot = spot;
            _actionSpot.Enqueue(visitor);

            if (!_actionSpot.IsEnqueued(visitor)) {
                DoneForced = true;
            }


            _waiting = false;
            _arrived = false;
            _done = false;

            // A zero seek distance and a half-unit tolerance decide when a queue position counts
            // as reached.
            _seekDistance = 0;
            _distanceVarianceToTargetPosition = 0.5f;
        }

        private static Vector3 GetMoveTarget(QueuedActionSpot spot)
        {
            return spot.PosInQueue;
        }


        protected override void OnTargetReached(IAgentController animator)
        {
            // This is retried on every arrival until the spot allows the visitor, and _done stops
            // the action from running twice.
            if (_actionSpot.CanExecuteAction(_visitor) && !_done) {
                _actionSpot.ExecuteAction(animator.Entity, OnActionDone);
                _done = true;
                base.OnTargetReached(animator);
            }
        }

        public override void Update(GameEntity entity, IAgentController animator, float dtime)
        {
            // When the visitor stands at the current target, it is waiting if that target is its
            // present queue position.
            if (Vector3.Distance(animator.AAC.transform.position, _targetPosition) <= _distanceVarianceToTargetPosition) {
                _waiting = (_targetPosition == _actionSpot.NewPosInQueue(_visitor));
            }

            if(!_waiting) {
                base.Update(entity, animator, dtime);
            }


            // Moves to the next path target; _arrived becomes true once that target is the final
            // goal.
            if (Vector3.Distance(animator.AAC.transform.position, _targetPosition) <= _distanceVarianceToTargetPosition && !_arrived) {
                _targetPosition = GetNextTargetPosition();
                _arrived = _targetPosition == _finalGoal;
            }

            if (_waiting) {
                // The motion is zeroed so the visitor stands still while it waits.
                _visitorMotion.Override(VisitorAnimatorState.Neutral.Direction, VisitorAnimatorState.Neutral.Velocity);
                _waiting = false;
                OnTargetReached(animator);
            }

            if (_arrived) {
                // After arrival, the target follows the visitor's queue position, so the visitor
                // moves up as others leave.
                _targetPosition = _actionSpot.NewPosInQueue(_visitor);
            }
        }


        public override bool IsDone(GameEntity entity, IAgentController animator)
        {
            return _done || DoneForced;
        }

        protected virtual void OnActionDone()
        {
        }
    }
}
