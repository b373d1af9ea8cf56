/*
 * Payload-free message that DragDropDragMode.Start publishes, with the mode as sender, when a drag
 * begins.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.DragDrop
{
	public class BeginDragMessage : MessageBase
	{
		public BeginDragMessage(object sender) : base(sender)
		{
		}
	}
}
