/*
 * Follows the "upgrades_started" statistic, which StartUpgradeRequest raises by one for each
 * started upgrade. Shows the shared upgrade icon and a localised task text, uses the progress
 * number as tooltip, and does nothing on click.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    public class UpgradesStartedCondition : StatisticChangedCondition
    {
        protected override string StatisticField
        {
            get { return "upgrades_started"; }
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_level_aufstieg");
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        public override string GetTaskText()
        {
            return GalsaNia.Quatatia.Services.Loca.Get("task_upgrades_started_text");
        }

        public override string GetTooltip()
        {
            // The tooltip is the progress number text, not a description.
            return GetProgressNumberText();
        }

        public override void OnClick()
        {
            
        }
    }


}
