namespace GalsaNia.Scripts.Rendering
{
	using GalsaNia.Core.Game.Entities;
	using UnityEngine;
	using GalsaNia.Quatatia.Park;

	/// <summary>
	/// Returns void, so any created component has to be reached through the entity or the
	/// GameObject afterwards.
	/// </summary>
	public interface IComponentFactory
	{
		/// <summary>
		/// Create a ECS-Component for the provided GameObject using the provided GameObjectComponent as reference
		/// </summary>
		/// <param name="gameObject">Game Object.</param>
		/// <param name="entity">Entity.</param>
		/// <param name="componentref">Componentref.</param>
		void CreateComponent(GameObject gameObject, GameEntity entity, GameObjectComponentRef componentref);		
	}
}
