/*
 * Payload for StartUpgradeNotification: the template to show and the module it applies to, shown
 * as an overlay window.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
    public class StartUpgradeNotificationData : BaseNotificationData
    {
        public VOUpgradeTemplate Upgrade { get; set; }

        public UpgradeModule UpgradeModule { get; set; }

        public override WindowMode WindowMode { get { return WindowMode.ShowOverlay; } }
    }
}
