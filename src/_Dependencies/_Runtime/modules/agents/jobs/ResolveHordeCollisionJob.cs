using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Motion;
using Horde;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	/// <summary>
	///	This job gets run when the visitor's has a collision with some gameElement and hopes to reposition them (hopefully) into a more proper place
	/// </summary>
	public class ResolveHordeCollisionJob : IBehaviourJob
	{
		public ResolveHordeCollisionJob(AbstractMotionModule motion, Stage stage)
		{
			_motion = motion;
			_stage = stage;
		}

		private AbstractMotionModule _motion;
		private Stage _stage;
		private float _dtime;

		public bool DoneForced { get; set; }

		public bool JobStarted { get; set; }

		public bool IsDone(GameEntity entity, IAgentController controller)
		{
			// Done once the query finds no Barricade at the root position within the body's inner
			// radius.
			return DoneForced || !_stage.Scene.Query<Barricade>(_motion.RootPosition, _motion.Body.InnerRadius, 1).Any();
		}

		public void Start(GameEntity entity, IAgentController controller)
		{
			_dtime = 0;
		}

		public void Stop(GameEntity entity, IAgentController controller)
		{
		}

		public void Update(GameEntity entity, IAgentController controller, float dtime)
		{
			_dtime += dtime;
			// Past 20 accumulated dtime, the agent is repositioned on every update until IsDone
			// holds.
			if (_dtime > 20)
			{
				_motion.Reposition();
				DoneForced = false;
			}
		}
	}
}
