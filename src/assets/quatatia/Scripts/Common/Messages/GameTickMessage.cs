/*
 * A message that carries only its sender, with no payload of its own.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class GameTickMessage :MessageBase
	{
		public GameTickMessage(object sender)
			: base(sender)
		{
		}
	}
}
