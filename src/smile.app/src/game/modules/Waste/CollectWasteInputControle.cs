using GalsaNia.Core.Application;
using GalsaNia.Core.Debugging;
using GalsaNia.Core.Events;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Loop;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Input.Events;
using GalsaNia.Quatatia.Loading;
using GalsaNia.Quatatia.Modules.Audio;
using GalsaNia.Quatatia.Modules.Happiness;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Selling;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Map;
using GalsaNia.Quatatia.Modules.Tutorial.Triggers.Events;
using GalsaNia.Quatatia.Modules.Tutorial.Triggers.Events.Payloads;
using GalsaNia.Quatatia.Modules.Tutorial.Triggers.Events.Registries;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.PropertyModules;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Input.Modifiers;
using GalsaNia.Quatatia.Resource.Loading;
using GalsaNia.Quatatia.Modules.Tutorial.Triggers.Registries;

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
            return new CollectWasteInputMode(manager, messageBus, draggedObject, icon, this);
        }
    }
}
