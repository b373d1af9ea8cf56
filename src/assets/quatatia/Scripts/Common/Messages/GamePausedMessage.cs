/*
 * A message that carries only its sender, with no payload beyond MessageBase.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GamePausedMessage : MessageBase
	{
		public GamePausedMessage(object sender) : base(sender) { }
	}
}
