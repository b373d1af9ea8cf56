/*
 * Drag-and-drop control for a minigame icon image. It keeps the image as Icon and creates a
 * DragIconInputMode, passing itself so the mode can reach that image.
 */
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Minigames
{
    public class DragIconControl : DragDropControle
    {
        public DragIconControl(Image draggedObject) : base(draggedObject)
        {
            Icon = draggedObject;
        }

        public Image Icon { get; private set; }

        public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus,
            object draggedObject, Image icon)
        {
            return new DragIconInputMode(manager, messageBus, draggedObject, icon, this);
        }
    }
}
