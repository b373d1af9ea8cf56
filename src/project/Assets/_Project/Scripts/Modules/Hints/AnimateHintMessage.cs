/*
 * Message with no payload beyond its sender, used to signal a hint animation.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
	public class AnimateHintMessage : MessageBase
	{
		public AnimateHintMessage(object sender) : base(sender)
		{
		}
	}
}
