/*
 * Bus message with no payload beyond its sender, asking for a context menu refresh.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public class RefreshContextMenuMessage : MessageBase
	{
		public RefreshContextMenuMessage(object sender) : base(sender)
		{
		}
	}
}
