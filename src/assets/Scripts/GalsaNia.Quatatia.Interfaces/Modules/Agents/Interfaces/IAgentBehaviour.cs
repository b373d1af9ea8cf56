/*
 * A behaviour pushes jobs into a queue the caller passes in, given the owner entity, the time
 * passed and the controller.
 */
namespace GalsaNia.Quatatia.Modules.Agents
{
	using GalsaNia.Core.Game.Entities;
	using System.Collections.Generic;

	public interface IAgentBehaviour
	{
		void FillQueue(Queue<IBehaviourJob> animationJobs, GameEntity owner, float timePassed, IAgentController ctrl);

		void ResetTime();
	}
}
