using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;
using System;
using GalsaNia.Quatatia.Modules.Enclosures.Scripts;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
	/// <summary>
	/// A spot agents walk to and interact with. Occupied, Occupy and UnOccupy track whether someone
	/// is already using it, so callers should check Occupied and MayInteract before reserving the
	/// spot.
	/// </summary>
	public interface IActionSpot
	{
        Vector3 WorldPos { get; }

        Vector3 OwnerPos { get; }

        /// <summary>
        /// Takes both the agent controller and the entity, so the result can differ per agent and
        /// from WorldPos.
        /// </summary>
        Vector3 CalcInteractionPos(IAgentController controller, GameEntity entity);

        Cell Cell { get; }

        /// <summary>
        /// Chance this action spot is used for an agent's path finding.
        /// </summary>
        float Chance { get; }

        /// <summary>
        /// May the entity use this actionspot.
        /// </summary>
        /// <param name="entity"> The entity that wants to interact</param>
        bool MayInteract(GameEntity entity);

        /// <summary>
        /// True if there is someone already using this actionspot.
        /// </summary>
        bool Occupied { get; }

        /// <summary>
        /// Call this to make this ActionSpot unavailable to other users.
        /// Must be called when there is already someone using this actionspot.
        /// </summary>
        void Occupy();

        /// <summary>
        /// Call this to make this ActionSpot available to other users.
        /// </summary>
        void UnOccupy();

        /// <summary>
        /// Executes the interaction with this action spot.
        /// </summary>
        /// <param name="entity">The entity that interacts</param>
        /// <param name="onDone">Called, when the interaction has been finished</param>
        void ExecuteAction(GameEntity entity, Action onDone = null);
    }
}
