/*
 * Carries the sender and one game entity, which the constructor sets and Entity exposes read-only.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class EntityRemovingMessage :MessageBase
	{
		public EntityRemovingMessage(object sender, GameEntity entity)
			: base(sender)
		{
			Entity = entity;
		}

		public GameEntity Entity { get; private set; }
	}
}
