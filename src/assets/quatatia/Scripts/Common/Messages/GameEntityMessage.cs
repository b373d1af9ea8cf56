/*
 * An abstract base for messages that carry one GameEntity alongside the sender, set once in the
 * constructor.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public abstract class GameEntityMessage : MessageBase
	{
		public GameEntityMessage(object sender, GameEntity ge)
			: base(sender)
		{
			GameEntity = ge;
		}

		public GameEntity GameEntity { get; private set; }
	}
}
