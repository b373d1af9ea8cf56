/*
 * A tooltip trigger for a PriceDisplayConfig: it fires only while a price is assigned, asks that
 * price for its tooltip config and hides on mouse exit.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class PriceToolTipTrigger : BaseToolTipTrigger
    {
        public PriceDisplayConfig Price;

        public PriceToolTipTrigger()
        {
            HideOnMouseExit = true;
        }

        protected override bool MayTrigger()
        {
            return Price.Price != null;
        }

        protected override void CreateToolTip(Vector2 position)
        {
            ToolTipManager.Instance.ShowToolTip(Price.Price.GetToolTipConfig(this), position);
        }
    }
}
