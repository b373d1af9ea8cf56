/*
 * Payload-free message that DragDropDragMode publishes after Commit or Cancel has torn the drag
 * down.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.DragDrop
{
	public class EndDragMessage : MessageBase
	{
		public EndDragMessage(object sender) : base(sender)
		{
		}
	}
}
