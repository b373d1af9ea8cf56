/*
 * A message that carries only its sender and adds no data to MessageBase.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class CompleteParkHandledMessage : MessageBase
	{
		public CompleteParkHandledMessage(object sender)
			: base(sender)
		{
		}
	}
}
