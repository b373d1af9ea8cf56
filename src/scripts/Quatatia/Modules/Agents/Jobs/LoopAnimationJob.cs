/*
 * Plays one animation over and over through the entity's AnimationModule, restarting it from each
 * completion callback until DoneForced is set. The job finishes only when forced. Stop stops the
 * animation controller.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Unity.AnimationSystem;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs
{
	public class LoopAnimationJob : IBehaviourJob
	{
		private string _animationName;
		private GameEntity _entity;

		public LoopAnimationJob(string animationName)
		{
			_animationName = animationName;
		}

		public void Start(GameEntity entity, IAgentController controller)
		{
			JobStarted = true;

			_entity = entity;
			_entity.GetModule<AnimationModule>().PlayAnimationWithCallback(_animationName, OnAnimationComplete, false);
		}

		private void OnAnimationComplete(AnimationResult result)
		{
			// Once DoneForced is set the chain ends, because the animation is not restarted.
			if (!DoneForced)
			{
				_entity.GetModule<AnimationModule>().PlayAnimationWithCallback(_animationName, OnAnimationComplete, false);
			}
		}

		public void Stop(GameEntity entity, IAgentController controller)
		{
			JobStarted = false;
			_entity.GetModule<AnimationModule>().Controller.StopAnimation();
		}

		public bool IsDone(GameEntity entity, IAgentController controller)
		{
			return DoneForced;
		}

		public void Update(GameEntity entity, IAgentController controller, float dtime)
		{
		}

		public bool DoneForced { get; set; }

		public bool JobStarted { get; set; }
	}
}
