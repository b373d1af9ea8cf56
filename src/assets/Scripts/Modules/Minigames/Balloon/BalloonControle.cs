/*
 * Drag-drop control for the balloon minigame. It scrolls the view when dragged near the screen
 * border, and its input mode is a BalloonInputMode that receives this control.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Minigames.Balloon {
    public class BalloonControle : DragDropControle {

        public BalloonControle(object draggedObject) : base(draggedObject) {
            this.ShouldScrollAtBorder = true;
        }

        public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon) {
            return new BalloonInputMode(manager, messageBus, draggedObject, icon, this);
        }
    }
}
