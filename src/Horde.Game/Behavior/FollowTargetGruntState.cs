/*
 * Follows a tracked target along a path. Start registers a PathTracker with the world and adds a
 * FollowPathInfluence built from Distance0, Distance1 and MaxFollowSpeed, and Stop removes both.
 * The state ends when it is not started or once the tracked path has no nodes left.
 */
using Horde.Game.Influence.Internal;
using Horde.Game.Tracking;

namespace Horde.Game.Behavior
{
	public class FollowTargetGruntState : GruntState
	{
	    private FollowPathInfluence _pathing;
	    private PathTracker _pathTracker;

	    private ITrackable _target;

	    public float Distance0 = 0;
	    public float Distance1 = 0;
	    public float MaxFollowSpeed = -1;
	
	    public FollowTargetGruntState(ITrackable target) : base()
	    {
		    _target = target;
	    }

	    public override void Start(Grunt grunt)
	    {
		    base.Start(grunt);
		
		    _pathTracker = new PathTracker(grunt, _target, float.MaxValue);
		    _grunt.World.AddTracker(_pathTracker);
		
		    // The three settings are copied in at Start, so set them before starting; later
		    // changes do not reach the influence.
		    _pathing = new FollowPathInfluence(_pathTracker) {
			    SeekMinDistance = Distance0,
			    SeekPeakDistance = Distance1,
			    MotionSpeed = MaxFollowSpeed
		    };
		
		    AddInfluence(_pathing);
	    }

	    public override void Stop ()
	    {
		    if (_pathing != null)
		    {
			    RemoveInfluence(_pathing);

			    _pathTracker.Stop();
			    _pathTracker = null;
			    _pathing = null;
		    }
		
		    base.Stop ();
	    }
	
	    public override Grunt.StateTransition TransitionsTo(Grunt.IState other)
	    {
		    if (_pathing == null)
			    return new Grunt.StateTransition(this.Transition, other);
		
		    // A null path does not end the state; only a path with zero nodes does.
		    if (_pathing.Path != null && _pathing.Path.Nodes.Count == 0)
			    return new Grunt.StateTransition(this.Transition, other);
		
		    return base.TransitionsTo(other);
	    }
	}
}
