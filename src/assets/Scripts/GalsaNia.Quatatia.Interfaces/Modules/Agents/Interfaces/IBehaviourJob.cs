/*
 * A behaviour job is started, updated with a time delta, checked with IsDone and stopped, and each
 * call receives the entity and its controller. Pausable jobs add Pause and Resume with the same
 * arguments.
 */
namespace GalsaNia.Quatatia.Modules.Agents
{
	using GalsaNia.Core.Game.Entities;

	public interface IBehaviourJob
	{
		void Start(GameEntity entity, IAgentController controller);

		void Stop(GameEntity entity, IAgentController controller);

		bool IsDone(GameEntity entity, IAgentController controller);

		void Update(GameEntity entity, IAgentController controller, float dtime);

		/// <summary>
		/// Settable flags next to IsDone; JobStarted is settable as well.
		/// </summary>
		bool DoneForced { get; set; }

		bool JobStarted { get; set; }
	}

	public interface IPausableBehaviourJob : IBehaviourJob
	{
		void Pause(GameEntity entity, IAgentController controller);

		void Resume(GameEntity entity, IAgentController controller);
	}
}
