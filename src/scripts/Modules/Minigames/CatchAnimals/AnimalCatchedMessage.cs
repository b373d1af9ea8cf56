/*
 * Carries a caught animal and its cell world position. AnimalCatchModule publishes it before
 * removing the entity, so listeners can still read the entity.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames.CatchAnimals
{
	public class AnimalCatchedMessage : MessageBase
	{
		public AnimalCatchedMessage(object sender, Vector3 worldPos, GameEntity obj)
			: base(sender)
		{
			WorldPos = worldPos;
			Animal = obj;
		}

		public Vector3 WorldPos { get; internal set; }

		public GameEntity Animal { get; internal set; }
	}
}
