/*
 * Bus message with no payload beyond its sender, signalling that a context menu opened.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public class ContextMenuOpenedMessage : MessageBase
	{
		public ContextMenuOpenedMessage(object sender) : base(sender)
		{
		}
	}
}
