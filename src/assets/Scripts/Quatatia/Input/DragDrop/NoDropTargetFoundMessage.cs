/*
 * Reports a drop that no scene handler accepted, with the dragged item and a text; DraggedObject
 * is fixed, while ErrorMessage can still be replaced after construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public class NoDropTargetFoundMessage : MessageBase
	{
        public NoDropTargetFoundMessage(object sender, object draggedObject, string errorMessage) : base(sender)
        {
            DraggedObject = draggedObject;
            ErrorMessage = errorMessage;
		}

        public object DraggedObject
        {
            get;
            private set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }
    }
}
