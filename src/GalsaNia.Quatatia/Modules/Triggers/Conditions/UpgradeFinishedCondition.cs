/*
 * Tracks whether an upgrade with a given id has been finished in the main park: CalcProgress scans
 * the park's buildings for it, while Init subscribes to upgrade-finished messages to raise
 * Progress as they arrive.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using System.ComponentModel;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [System.Serializable]
    public class UpgradeFinishedCondition : VOCondition
    {
        [JsonProperty("upgrade_id")]
        [TypeConverter(typeof(ExcelFieldConverter))]
        [ExcelField("upgrade", "id", false)]
        public string UpgradeId { get; set; }

        /// <summary>
        /// Returns 1 on the first finished match in any building, otherwise 0, so several buildings
        /// finishing the same upgrade still give 1.
        /// </summary>
        protected override int CalcProgress()
        {
            VOPark model = ServiceLocator.Instance.GetService<IInstanceManager>().Main.ParkManager.ParkData;
            foreach (var building in model.Buildings)
            {
                foreach (var upgrade in building.Upgrades)
                {
                    if (upgrade.UpgradeId == UpgradeId && upgrade.Finished)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        protected override void Init()
        {
            Subscribe(_bus.Subscribe<UpgradeFinishedMessage>(OnUpgradeFinished));
        }

        private void OnUpgradeFinished(UpgradeFinishedMessage msg)
        {
            if (msg.Upgrade.UpgradeId == UpgradeId)
            {
                // Unlike CalcProgress, each matching message adds one, so repeated finishes can
                // push Progress above 1.
                Progress++;
            }
        }

        public override string GetTaskText()
        {
            // The key is fixed, so the text doesn't name the upgrade.
            return Loca.Get("task_finish_upgrade_text");
        }
    }
}
