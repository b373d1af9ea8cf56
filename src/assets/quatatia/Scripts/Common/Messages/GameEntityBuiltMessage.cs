/*
 * Adds nothing to GameEntityMessage; only its type sets it apart from the other entity messages.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameEntityBuiltMessage : GameEntityMessage
	{
		public GameEntityBuiltMessage(object sender, GameEntity ge)
			: base(sender, ge)
		{
		}
	}
}
