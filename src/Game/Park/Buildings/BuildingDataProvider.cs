/*
 * Provides a placed building's data, extending the shared park-object provider with building
 * behaviour. The constructor sets the inherited removal, update and create action names and counts
 * live instances in a static counter. Once that feature is unlocked, stores and waste bins get a
 * remove button in their context menu, and removing a building that is upgraded or still upgrading
 * asks for confirmation first. Upgrade bonuses are applied by recording the stage and passing
 * every bonus to every bonus-handling module on the owner.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices.Batches;

namespace GalsaNia.Quatatia.Park {

    public class BuildingDataProvider : ParkObjectDataProvider<VOBuildingTemplate, VOBuilding>, IUpgradable, IContextMenuButtonProvider {
        
        /// <summary>
        /// Incremented in the constructor and decremented only in the finalizer, so it counts
        /// instances not yet finalized, including unreachable ones the garbage collector has not
        /// processed.
        /// </summary>
        public static int InstanceCount = 0;

        private IMessageBus _bus;
        private IExtensionManager _extensionManager;
        private IUnlockManager _unlockManager;
        private IStatistics _statistics;

        public BuildingDataProvider(GameEntity owner, VOBuildingTemplate template, VOBuilding building, IBatchManager executionBatchManager,
                                    IMessageBus bus, IExtensionManager extensionManager, IUnlockManager unlockManager, 
                                    IStatistics statistics)
            : base(owner, template, building, GameEntityTypeZoo.BUILDINGS, executionBatchManager)
        {
            removalAction = "removeBuilding";
            updateAction = "updateBuilding";
            createAction = "createBuilding";

            InstanceCount++;
            _bus = bus;
            _extensionManager = extensionManager;
            _unlockManager = unlockManager;
            _statistics = statistics;
        }

        ~BuildingDataProvider() {
            InstanceCount--;
        }

        /// <summary>
        /// This is an iterator. It yields one remove button when the delete feature is unlocked and
        /// the building is a store or waste bin, and an empty sequence otherwise. The checks run on
        /// each enumeration, not when the method is called.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig() {
            if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenusDeleteButton)) {
                if (BuildingType == BuildingType.STORE ||
                    BuildingType == BuildingType.WASTE_BIN) {

                    yield return new ContextMenuButtonConfig {
                        Icon = "icon_back_to_inventory",
                        CloseOnClick = true,
                        ClickDelegate = OnRemoveClicked,
                        Priority = 5
                    };
                }
            }
        }

        private void OnRemoveClicked(ContextMenuButton button) {
            UpgradeModule upgrade = Owner.GetModule<UpgradeModule>();

            // A building still upgrading or past stage 0 needs a yes/no confirmation, and removal
            // then runs only from the popup callback. Any other building, including one without an
            // UpgradeModule, is removed at once.
            if (upgrade !=null && (upgrade.IsUpgrading() || upgrade.CurrentStage>0)) {
                _bus.Publish(new ShowTextMessageYesNo(
                    this,
                    Loca.Get("popup_confirm_building_removal_upgrades_text"),
                    Loca.Get("popup_confirm_building_removal_upgrades_title"),
                    "icon_attention",
                    (popup) => {
                        CommitEntityRemoval();
                    }
                ));
            } else
                CommitEntityRemoval();
        }

        public BuildingType BuildingType {
            get { return template.building_type; }
        }

        public int UpgradeStage {
            get { return Data.UpgradeStage; }
        }

        public bool UnderConstruction {
            // True while CompletionTime holds a value; null reads as not under construction.
            get { return Data.CompletionTime != null; }
        }
        

        /// <summary>
        /// Records the upgrade's stage first, then applies each bonus to each bonus handler. Two
        /// bonus templates and three handlers give six ApplyBonus calls, handled bonus by bonus.
        /// </summary>
        public void ApplyBoni(VOUpgrade upgrade) {
            Data.UpgradeStage = upgrade.Template.Stage;

            IEnumerable<IUpgradeBonusHandler> handler = Owner.GetModules<IUpgradeBonusHandler>();
            foreach (VOUpgradeBonusTemplate bonusTemplate in upgrade.Template.UpgradeBoni) {
                foreach (IUpgradeBonusHandler bh in handler) {
                    bh.ApplyBonus(bonusTemplate);
                }
            }
        }

        public void IncreaseUpgradeTypeStatistics() {
            // The key comes from the lower-cased type string, so a store gives
            // "store_type_upgraded".
            _statistics.IncrementStat(template.building_type.TypeString.ToLower() + "_type_upgraded", 1);
        }
    }
}
