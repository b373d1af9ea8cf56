/*
 * Building context menu for a running upgrade. It shows the upgrade stage as its title and a
 * countdown refreshed once per second, and closes itself when the time runs out. DeInit stops the
 * repeating timer.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park.Buildings;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
    public class UpgradeContextMenu : BuildingContextMenu
    {
        public Text Time;

        private VOUpgrade _upgrade;

        public override void Init()
        {
            base.Init();

            _upgrade = _entity.GetModule<UpgradeModule>().GetCurrentUpgrade();
            InvokeRepeating("UpdateTime", 0, 1);
            Name.text = Loca.Get("contextmenu_upgrade_title", "stage", _upgrade.Template.Stage.ToString());
        }

        protected override void DeInit()
        {
            base.DeInit();
            CancelInvoke();
        }

        private void UpdateTime()
        {
            // With no completion time the full template duration is shown; otherwise the remaining
            // seconds are shown, and a value of zero or less closes the menu.
            long seconds = _upgrade.CompletionTime == null ? _upgrade.Template.UpgradeDuration : _upgrade.CompletionTime.GetRemainingSeconds();
            Time.text = DateUtils.timeSpanString(seconds);
            if (seconds <= 0)
            {
                Close();
            }
        }
    }
}
