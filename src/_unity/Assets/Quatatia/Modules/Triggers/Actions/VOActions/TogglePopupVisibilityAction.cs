using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils.MessageBus;
using GalsaNia.Quatatia.Modules.Items.Inventory;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.PopUps.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Scripts.LoggingEvents;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    [Obsolete]
    public class TogglePopupVisibilityAction : VOAction
    {
        public bool visible { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
        }
    }
}
