/*
 * An entity message that also carries the old cell and the new cell as public readonly fields.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntityMovedMessage :GameEntityMessage
	{
		public readonly Cell Old;
		public readonly Cell New;

		public GameEntityMovedMessage(object sender, GameEntity ge, Cell old, Cell @new)
			: base(sender, ge)
		{
			Old = old;
			New = @new;
		}
	}
}
