/*
 * Steers a grunt toward a trackable target or a fixed position. Start registers a path tracker
 * with the world and adds a path-following influence built on it. An optional target-matching
 * influence aligns the grunt's position and heading at the end. Update keeps that matching
 * influence aimed at the path's last node, and TransitionsTo ends the state when matching
 * completes, the path has no nodes, or the grunt is within tolerance. Stop tears everything down,
 * records the final outcome and raises Stopped. Start has to run before Update and TransitionsTo,
 * which read the influences it creates.
 */
namespace Horde.Game.Behavior
{
    using Horde.Game.Influence.Internal;
    using Horde.Game.Tracking;
    using Horde.Game.Tracking.Targets;
    using Vectrics;

    public class MoveToPositionGruntState : GruntState
    {
        /// <summary>
        /// Lifecycle of the state. Initialized is the default value and holds until Start. Started
        /// holds while moving. Canceled, Failed and TargetReached record how the movement ended,
        /// and Stopped is set once Stop has run.
        /// </summary>
        public enum InternalState
        {
            Initialized,
            Started,
            Canceled,
            Failed,
            TargetReached,
            Stopped,
        }

        /// <summary>
        /// finalState is the state Stop saw before overwriting it with Stopped, so it is
        /// Initialized, Canceled, Failed or TargetReached.
        /// </summary>
        public delegate void StoppedHandler(GruntState sender, InternalState finalState);

        /// <summary>
        /// Copied into the path influence's MotionSpeed once, in Start; changing it afterwards does
        /// not reach the influence.
        /// </summary>
        public float MaxMoveSpeed = -1f;

        /// <summary>
        /// TransitionsTo ends the state once the remaining path distance drops below this. At the
        /// default 0, Update instead creates a matching influence at the path's end, and a
        /// non-negative distance never ends the state.
        /// </summary>
        public float TargetReachedTolerance;

        /// <summary>
        /// The internal pathfinding algorithm.
        /// </summary>
        FollowPathInfluence      _pathing;
        /// <summary>
        /// Added to the world in Start and stopped in Stop.
        /// </summary>
        PathTracker              _pathTracker;
        ITrackable               _target;
        TargetMatchingInfluence  _matching;
        InternalState            _state;
        /// <summary>
        /// True when Update built the matching influence from the path, so its target follows the
        /// path's last node and direction on every update. False when the constructor supplied a
        /// fixed position and heading.
        /// </summary>
        bool                     _updateMatchingTarget;

        public MoveToPositionGruntState(ITrackable target)
        {
            _target = target;
        }

        /// <summary>
        /// A fixed position is wrapped as a trackable so Start can handle both constructors the
        /// same way.
        /// </summary>
        public MoveToPositionGruntState(Vector2D pos)
        {
            _target = new PositionTrackTarget(pos);
        }

        /// <summary>
        /// Initializes a move-to-position state with a target position and a
        /// target rotation. This gives the grunt a heading to be used during
        /// matching.
        /// </summary>
        public MoveToPositionGruntState(Vector2D pos, Vector2D direction, float precision)
        {
            _target = new PositionTrackTarget(pos);
            _matching = new TargetMatchingInfluence(pos, direction);
            // We will not manage the target position of the matching
            // influence ourselves. The position and direction are set before
            // adding as an influence in Start() and are not updated during
            // the update.
            _updateMatchingTarget = false;
        }

        /// <summary>
        /// Projects the grunt's current position onto the path and returns the distance left along
        /// it. Returns 0 before Start, after Stop, and while no path exists yet.
        /// </summary>
        public float DistanceToGoal
        {
            get
            {
                if (_pathing != null)
                    if (_pathing.Path != null)
                        return _pathing.Path.SnapToPath(_grunt.Position).DistanceToGoal;
                return 0f;
            }
        }

        /// <summary>
        /// Raised at most once per instance, because repeated Stop calls return early.
        /// </summary>
        public event StoppedHandler Stopped;

        public override void Start(Grunt grunt)
        {
            base.Start(grunt);

            // Registering the tracker with the world comes before the influence is created,
            // because the influence is constructed around this tracker.
            _pathTracker = new PathTracker(grunt, _target, float.MaxValue);
            grunt.World.AddTracker(_pathTracker);

            _pathing = new FollowPathInfluence(_pathTracker) { MotionSpeed = MaxMoveSpeed };

            AddInfluence(_pathing);
            if (_matching != null)
                AddInfluence(_matching);

            _state = InternalState.Started;
        }

        /// <summary>
        /// Idempotent teardown. A state still Started is recorded as Canceled, meaning it was
        /// stopped before any outcome was reached. An Initialized state skips teardown because
        /// Start never created anything.
        /// </summary>
        public override void Stop()
        {
            if (_state == InternalState.Stopped)
                return;

            if (_state == InternalState.Started)
                _state = InternalState.Canceled;

            if (_state != InternalState.Initialized)
            {
                if (_pathTracker != null)
                    _pathTracker.Stop();

                if (_pathing != null)
                    RemoveInfluence(_pathing);

                if (_matching != null)
                    RemoveInfluence(_matching);

                _pathing = null;
                _matching = null;
            }

            // The outcome is captured before being overwritten, so handlers receive it rather than
            // Stopped.
            var _finalState = _state;
            _state = InternalState.Stopped;

            // The base class is stopped before the event fires, so handlers see a fully stopped
            // state.
            base.Stop();

            if (Stopped != null)
                Stopped(this, _finalState);
        }

        /// <summary>
        /// A move to position state transitions to another state if any of the
        /// following things happens:
        /// 
        /// * Matching is complete
        /// * The pathing fails to find a suitable path to the goal
        /// * The grunt wanders so close to the goal that we don't care anymore
        /// </summary>
        public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
        {
            // A stopped state, or one that never started, yields to the other state at once.
            if (_state == InternalState.Stopped)
                return new Grunt.StateTransition(Transition, other);
            if (_state == InternalState.Initialized)
                return new Grunt.StateTransition(Transition, other);

            if (_matching != null && _matching.IsMatchingComplete(_grunt))
            {
                // Clears the Matching flag that Update sets while ProgressMatch reports progress,
                // handing external influence back to the grunt.
                _grunt.IgnoreExternal &= ~Grunt.IgnoreExternalFlags.Matching;
                _state = InternalState.TargetReached;
                return new Grunt.StateTransition(Transition, other);
            }

            // A path that exists but has zero nodes means no route to the target was found.
            if (_pathing.Path != null)
                if (_pathing.Path.Nodes.Count == 0)
                {
                    _state = InternalState.Failed;
                    return new Grunt.StateTransition(Transition, other);
                }

            if (_pathing.Path != null)
            {
                // Only checked once a path exists, since DistanceToGoal is 0 before that and would
                // otherwise count as reached.
                if (DistanceToGoal < TargetReachedTolerance)
                {
                    _state = InternalState.TargetReached;
                    return new Grunt.StateTransition(Transition, other);
                }
            }

            return base.TransitionsTo(other);
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            if (_pathing != null && _pathing.Path != null && _pathing.Path.Nodes.Count > 0)
            {
                var path = _pathing.Path;
                var lastNode = path.Nodes.Count - 1;
                // The matching influence is created lazily, only when none was supplied and the
                // tolerance is 0. With a non-zero tolerance the state ends on distance instead.
                if (_matching == null && TargetReachedTolerance == 0)
                {
                    _matching = new TargetMatchingInfluence(path.Nodes[lastNode]);
                    _updateMatchingTarget = true;
                    AddInfluence(_matching);
                }

                if (_matching != null && _updateMatchingTarget)
                {
                    // Directions is indexed like Nodes, so the heading at the final node comes
                    // from the same index.
                    _matching.TargetPosition = path.Nodes[lastNode];
                    _matching.TargetRotation = path.Directions[lastNode];
                }
            }

            // While ProgressMatch returns true the grunt is flagged to ignore external matching
            // input. TransitionsTo clears the flag when matching completes.
            if (_matching != null)
                if (_matching.ProgressMatch(_grunt, dt))
                {
                    _grunt.IgnoreExternal |= Grunt.IgnoreExternalFlags.Matching;
                }
        }
    }
}
