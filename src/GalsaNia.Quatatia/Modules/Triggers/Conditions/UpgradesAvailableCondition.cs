/*
 * Counts the buildings in the main park that have an upgrade module, are not upgrading right now
 * and are allowed a next upgrade, and reports that count as the condition's progress. Init
 * subscribes to park, build, removal, upgrade-start and upgrade-finish messages. On each of them
 * the progress is refreshed, so the count follows the park without the condition keeping its own
 * tally.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.WonderlandEditor;
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    public class UpgradesAvailableCondition : VOCondition
    {
        protected override int CalcProgress()
        {
            var buildingEntities = ServiceLocator.Instance.GetService<IInstanceManager>().Main.ParkManager.EntityManager
                    .GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
            int progress = 0;
            foreach (var entity in buildingEntities)
            {
                var upgradeModule = entity.GetModule<GalsaNia.Quatatia.Modules.Upgrades.UpgradeModule>();
                // Buildings without an upgrade module are skipped, not counted.
                if (upgradeModule == null)
                    continue;

                // A building in the middle of an upgrade is left out even if a further upgrade is
                // allowed, so starting an upgrade on a counted building lowers the count by one.
                if (!upgradeModule.IsUpgrading() && upgradeModule.NextUpgradeAllowed())
                {
                    progress++;
                }
            }
            return progress;
           
        }

        protected override void Init()
        {
            // Every subscription is handed to Subscribe, and all five handlers do the same thing:
            // refresh the progress.
            Subscribe(_bus.Subscribe<ParkMessage>(OnParkReceived));
            Subscribe(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
            Subscribe(_bus.Subscribe<EntitiesRemovedMessage>(OnEntityRemoved));
            Subscribe(_bus.Subscribe<GalsaNia.Quatatia.Modules.Upgrades.UpgradeFinishedMessage>(OnUpgradeFinished));
            Subscribe(_bus.Subscribe<GalsaNia.Quatatia.Modules.Upgrades.Messages.UpgradeStartedMessage>(OnUpgradeStarted));
        }

        private void OnUpgradeStarted(GalsaNia.Quatatia.Modules.Upgrades.Messages.UpgradeStartedMessage msg)
        {
            RefreshProgress();
        }

        private void OnEntityRemoved(EntitiesRemovedMessage msg)
        {
            RefreshProgress();
        }

        private void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            RefreshProgress();
        }

        private void OnParkReceived(ParkMessage msg)
        {
            RefreshProgress();
        }

        private void OnUpgradeFinished(GalsaNia.Quatatia.Modules.Upgrades.UpgradeFinishedMessage msg)
        {
            RefreshProgress();
        }


        public override string GetTaskText()
        {
            return Loca.Get("task_available_upgrades_text");
        }
    }
}
