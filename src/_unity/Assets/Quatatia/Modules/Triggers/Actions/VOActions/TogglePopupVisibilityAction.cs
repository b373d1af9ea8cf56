/*
 * Action type marked Obsolete that carries a visible flag, but whose Execute does nothing, so
 * running it has no effect.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Windows;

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
