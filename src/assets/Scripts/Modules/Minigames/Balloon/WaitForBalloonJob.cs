/*
 * Keeps a child crying until its VisitorBalloonModule reports a balloon or the job is forced done.
 * It then plays a happy state that falls back to default. Completion is polled through IsDone, and
 * Update does nothing.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Sound;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames.Balloon
{
	public class WaitForBalloonJob : IBehaviourJob
	{
		public bool DoneForced { get; set; }

		public bool JobStarted { get; set; }

		private VisitorBalloonModule _visitor;

		public WaitForBalloonJob(VisitorBalloonModule visitor)
		{
			_visitor = visitor;
		}

		public bool IsDone(GameEntity entity, IAgentController controller)
		{
			return DoneForced || _visitor.BalloonReceived;
		}

		public void Start(GameEntity entity, IAgentController controller)
		{
			controller.AAC.SetVisualState("crying", null);
		}

		public void Stop(GameEntity entity, IAgentController controller)
		{

			// The happy state is skipped when the animation controller is missing or not
			// initialized.
			if (controller.AAC != null && controller.AAC.IsInitialized)
			{
				controller.AAC.SetVisualState("happy", (a) =>
				{
					controller.AAC.SetVisualState("default", null);
				});
			}
		}

		public void Update(GameEntity entity, IAgentController controller, float dtime)
		{
		}
	}
}
