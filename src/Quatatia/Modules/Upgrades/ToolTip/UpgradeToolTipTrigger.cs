/*
 * Shows an upgrade tooltip for its view model at the given position and hides it on mouse exit. It
 * triggers only when the view model holds a template, so hidden, empty cells never show one.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Upgrades.ToolTip
{
    public class UpgradeToolTipTrigger : BaseToolTipTrigger
    {
        public UpgradeViewModel Upgrade;

        public UpgradeToolTipTrigger()
        {
            HideOnMouseExit = true;
        }

        protected override bool MayTrigger()
        {
            return Upgrade.Upgrade != null;
        }

        protected override void CreateToolTip(Vector2 position)
        {
            ToolTipManager.Instance.ShowToolTip(new UpgradeToolTipConfig(Upgrade, this), position);
        }
    }
}
