/*
 * Shows a tooltip with the tip's name for a tip list entry, and allows it only while the linked
 * TipSelectionViewModel holds a tip.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipSelectionToolTipTrigger : BaseToolTipTrigger
    {
        public TipSelectionViewModel model;

        protected override bool MayTrigger()
        {
            return model.Tip != null;
        }

        protected override void CreateToolTip(Vector2 position)
        {
            ToolTipManager.Instance.ShowToolTip(new ToolTipConfig(model.Tip.Name, null, this), position);
        }
    }
}
