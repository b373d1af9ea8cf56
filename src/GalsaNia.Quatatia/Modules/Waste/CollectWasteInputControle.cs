/*
 * Drag-and-drop control for collecting waste: it turns on scrolling at the screen border and, when
 * input starts, produces a CollectWasteInputMode that gets the drag manager, message bus, dragged
 * object, icon and the control itself.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.Modules.Waste
{
    public class CollectWasteControl : DragDropControle
    {
        public CollectWasteControl(object draggedObject)
            : base(draggedObject)
        {
            ShouldScrollAtBorder = true;
        }

        public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon)
        {
            // Passes itself so the input mode can reach this control.
            return new CollectWasteInputMode(manager, messageBus, draggedObject, icon, this);
        }
    }
}
