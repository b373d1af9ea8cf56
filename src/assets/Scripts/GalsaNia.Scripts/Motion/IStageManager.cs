using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Scripts.Motion
{
	/// <summary>
	/// GetStageByEntity returns a single Stage, so lookups resolve one entity to one stage at a
	/// time.
	/// </summary>
	public interface IStageManager
	{
		/// <summary>
		/// Registers an entity to a stage.
		/// </summary>
		/// <param name="entity">The entity, which gets registered.</param>
		/// <param name="stage">The stage, the entity should be registered to.</param>
		void RegisterStage(GameEntity entity, Stage stage);

		/// <summary>
		/// Removes an entity from a stage.
		/// </summary>
		/// <param name="entity">The entity, which gets removed.</param>
		/// <param name="stage">The stage, the entity should get removed from.</param>
		void RemoveStage(GameEntity entity, Stage stage);

		/// <summary>
		/// Returns to which stage an entity is registered or NULL if the entity is not registered.
		/// </summary>
		/// <param name="entity">The entity, which's stage is tried to get returned.</param>
		Stage GetStageByEntity(GameEntity entity);

		/// <summary>
		/// Returns a collection of all stages of the current instance (both online and offline)
		/// </summary>
		IEnumerable<Stage> GetStagesOfCurrentInstance();
	}
}
