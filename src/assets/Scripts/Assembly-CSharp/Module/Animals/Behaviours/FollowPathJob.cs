/*
 * Walks an animal along a navigation path to a randomly chosen reachable point. Start picks the
 * target, registers a PathTracker on the stage and remembers the current cell. Each Update snaps
 * ahead along the path, bends the heading away from touching bodies and computes the directed
 * motion. It brakes near the goal and updates the look-at point before applying the motion. The
 * job ends on arrival, when no path exists, or when the animal has stayed in one cell for over
 * five seconds. Stop halts the tracker.
 */
using Assets.Scripts.Motion;
using Horde;
using Horde.Game;
using static Horde.Game.Path;
using Horde.Game.Tracking;
using Horde.Game.Tracking.Targets;
using System;
using System.Linq;
using UnityEngine;
using Vectrics;

using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Animals.Behaviours
{
    public class FollowPathJob : DirectedMotionJob
    {
        private Stage _stage;
        private PathTracker _pathTracker;
        protected Vector2D _targetPosition;

        /// <summary>
        /// Look-ahead distance along the path for the aim point. AheadDistance is the shorter
        /// look-ahead used for steering.
        /// </summary>
        public float FocusDistance = 5f;
        public float AheadDistance = 1.5f;
        private GalsaNia.Core.Game.Cell _lastCell;
        /// <summary>
        /// Seconds accumulated while the entity stays in _lastCell. Update forces completion once
        /// this exceeds 5.
        /// </summary>
        private float _dTimeSinceCellChange;
        /// <summary>
        /// Arrival radius: IsDone reports done once the root is closer than this to the target.
        /// </summary>
        protected float _distanceToGoal;

        public FollowPathJob(AbstractMotionModule animalMotion, Stage stage)
            : base(animalMotion) {
            this._stage = stage;
            this._distanceToGoal = 1f;
        }

        public override bool IsDone(GameEntity entity, IAgentController controller)
        {
            // With no tracker, no path or an empty path, the job counts as finished immediately.
            if (this._pathTracker == null || this._pathTracker.Path == null || this._pathTracker.Path.Nodes.Count == 0)
                return true;

            float distance = this._targetPosition.Distance(this._animalMotion.RootPosition);
            bool done = this.DoneForced || distance < this._distanceToGoal;
            if (done)
                this._animalMotion.Override(new Vector2D(), 0.0f, 0.0f, 0);
            return done;
        }

        protected virtual void DetermineTargetPosition(IAgentController controller)
        {
            var grid = this._stage.NavGrid.RawData;
            int count = grid.Count;
            // The scan starts at a random node so repeated calls pick different targets. The int
            // overload excludes the maximum, so the last index is never the start.
            int startIndex = UnityEngine.Random.Range(0, count - 1);
            // If no node qualifies, the target stays at the current position and the job finishes
            // on its first IsDone check.
            this._targetPosition = this._animalMotion.RootPosition;
            var cell = this._animalMotion.Owner.Spatial.Cell;
            var animalPosition = HordeBridge.V2(cell.ToWorldPos());

            var radius = this._animalMotion.Body.OuterRadius;
            for (int offset = 0; offset < count; ++offset)
            {
                NavNode navNode = grid[(offset + startIndex) % count];
                var position = navNode.Center;
                // A node qualifies if navigation seeds reached it, it is not the centre of the
                // animal's own cell, and no barricade lies within the body's outer radius.
                if (navNode.ReachedBySeeds > 0 && position != animalPosition && !this._stage.Scene.QueryBarricades(position, radius).Any())
                {
                    this._targetPosition = position;
                    break;
                }
            }
        }

        public override void Start(GameEntity entity, IAgentController controller)
        {
            base.Start(entity, controller);
            controller.AAC.SetVisualState("default", null, false);
            this.DetermineTargetPosition(controller);
            PositionTrackTarget target = new PositionTrackTarget(this._targetPosition);
            // The tracker needs a target position, so DetermineTargetPosition must run first.
            // Registering it with the stage lets the stage fill in the path.
            this._pathTracker = new PathTracker(this._animalMotion.Body, target, float.MaxValue);
            this._stage.AddTracker(this._pathTracker);
            // Seeds stall detection. Without it, the first Update would treat the start cell as a
            // change.
            _lastCell = entity.Spatial.Cell;
        }

        public override void Update(GameEntity entity, IAgentController controller, float dtime)
        {
            if (_lastCell != entity.Spatial.Cell)
            {
                _lastCell = entity.Spatial.Cell;
                _dTimeSinceCellChange = 0;
            }
            else
            {
                _dTimeSinceCellChange += dtime;
                // Five seconds without a cell change counts as stuck. DoneForced then makes IsDone
                // return true.
                if(_dTimeSinceCellChange > 5f)
                {
                    DoneForced = true;
                }
            }

            // Steering aims at the path point AheadDistance ahead of the snapped position.
            SnapResult aheadSnap = this._pathTracker.Path.SnapToPath(this._animalMotion.RootPosition, this.AheadDistance);
            Vector2D between = aheadSnap.AheadPosition - this._animalMotion.RootPosition;
            Vector2D targetDirection = between.SafeNormalized();
            foreach(var contact in _animalMotion.Body.Contacts)
            {
                float dot = targetDirection.Dot(contact.ToOther(_animalMotion.Body));
                // Only the first contact whose dot with the heading exceeds 0.5 deflects it.
                // RotateDegree is called with -90 times the contact's normalized depth, signed by
                // the cross product.
                if(dot > 0.5f)
                {
                    targetDirection.RotateDegree(Math.Sign(targetDirection.Cross(contact.ToOther(_animalMotion.Body))) * -90 * contact.NormalizedDepth);
                    break;
                }
            }
            this.ComputeDirectedMotion(targetDirection);
            float remainingDistance = aheadSnap.DistanceToGoal + aheadSnap.DistanceToPath;
            // Linear ramp of force toward the goal: with StopDistance 2 and 1 unit remaining, the
            // force is halved, and it reaches 0 on arrival.
            float brakeFactor = CgMath.Linstep(0.0f, this._animalMotion.StopDistance, remainingDistance);
            this._force *= brakeFactor;

            SnapResult focusSnap = this._pathTracker.Path.SnapToPath(this._animalMotion.RootPosition, this.FocusDistance);
            // The focus moves only while the goal is farther than the motion module's
            // AheadDistance and the focus point lies ahead of the current facing. Otherwise the
            // previous focus is kept.
            if (focusSnap.DistanceToGoal > this._animalMotion.AheadDistance)
            {
                Vector2D toFocus = focusSnap.AheadPosition - this._animalMotion.RootPosition;
                if (toFocus.SafeNormalized().Dot(this._animalMotion.RootDirection) > 0.5f)
                    this._focusPosition = focusSnap.AheadPosition;
            }
            this.ApplyMotion();
        }

        public override void Stop(GameEntity entity, IAgentController controller)
        {
            base.Stop(entity, controller);
            // Assumes Start has run, since _pathTracker is created there.
            this._pathTracker.Stop();
        }
    }
}
