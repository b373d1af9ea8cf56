/*
 * Bus message with no payload beyond its sender, signalling that a context menu closed.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public class ContextMenuClosedMessage : MessageBase
	{
		public ContextMenuClosedMessage(object sender) : base(sender)
		{
		}
	}
}
