/*
 * Tooltip setup that pairs an upgrade view model with the trigger that raised it; PrefabName
 * selects the "UpgradeToolTip" prefab.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;

namespace GalsaNia.Quatatia.Modules.Upgrades.ToolTip
{
    public class UpgradeToolTipConfig : IToolTipConfig
    {
        public UpgradeToolTipConfig(UpgradeViewModel upgrade, BaseToolTipTrigger trigger)
        {
            Upgrade = upgrade;
            Trigger = trigger;
        }

        public string PrefabName
        {
            get { return "UpgradeToolTip"; }
        }

        public UpgradeViewModel Upgrade { get; private set; }
        public BaseToolTipTrigger Trigger { get; private set; }
    }
}
