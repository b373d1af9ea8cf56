/*
 * Drag-drop control for cleaning an enclosure. It holds the target enclosure and scrolls the view
 * when the drag nears the screen border. It builds a CleanEnclosureInputMode that receives this
 * control together with the manager, bus, dragged object and icon.
 */
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Enclosures;
using UnityEngine.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care
{
    public class CleanEnclosureControl : DragDropControle
    {
        public CleanEnclosureControl(object draggedObject, EnclosureDataProvider enclosure) : base(draggedObject)
        {
            ShouldScrollAtBorder = true;
            Enclosure = enclosure;
        }

        public EnclosureDataProvider Enclosure { get; private set; }

        public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon)
        {
            return new CleanEnclosureInputMode(manager, messageBus, draggedObject, icon, this);
        }
    }
}
