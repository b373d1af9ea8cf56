/*
 * Tooltip trigger for an action slot: it hides on mouse exit, fires only while the linked
 * ActionViewModel holds an action, and shows at the given position the tooltip config that action
 * builds for this trigger.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions.ToolTip
{
    public class ActionToolTipTrigger : BaseToolTipTrigger
    {
        public ActionViewModel Action;

        public ActionToolTipTrigger()
        {
            HideOnMouseExit = true;
        }

        protected override bool MayTrigger()
        {
            return Action.Action != null;
        }

        protected override void CreateToolTip(Vector2 position)
        {
            ToolTipManager.Instance.ShowToolTip(Action.Action.GetToolTipConfig(this), position);
        }
    }
}
