/*
 * A message that carries only its sender and no data of its own.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameResumedMessage : MessageBase
	{
		public GameResumedMessage(object sender) : base(sender) { }
	}
}
