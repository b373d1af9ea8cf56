/*
 * Window that lists the next possible upgrade of each building in the main instance in a swipe
 * list. The content provider is built once on awake, with delegates that fill a cell or clear it.
 * Init collects one template per building that has an upgrade module, passes the list to the
 * provider and binds the provider to the swipe list config.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
    public class UpgradeWindow : BaseWindow<UpgradeWindowAction>
    {
        public SwipeListConfig SwipeListConfig;

        private SwipeListContentProvider<UpgradeViewModel, VOUpgradeTemplate> _pageContentProvider;

        public override void OnAwake()
        {
            base.OnAwake();
            // Guarded, so a repeated awake reuses the existing provider.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<UpgradeViewModel, VOUpgradeTemplate>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateUpgrade,
                    ResetDelegate = ResetUpgrade,
                };
            }
        }

        protected override void Init()
        {
            base.Init();

            List<VOUpgradeTemplate> upgrades = new List<VOUpgradeTemplate>();

            IExtensionManager extensionManager = _serviceLocator.GetService<IExtensionManager>();

            var buildingEntities = _serviceLocator.GetService<IInstanceManager>().Main.EntityManager
                .GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
            foreach (var entity in buildingEntities)
            {
                UpgradeModule upgradable = entity.GetModule<UpgradeModule>();
                if (upgradable != null)
                {
                    // Whatever GetNextPossibleUpgrade returns is added as is; if that is null, the
                    // cell hides itself, because UpgradeViewModel hides on null.
                    upgrades.Add(upgradable.GetNextPossibleUpgrade());
                }
            }

            _pageContentProvider.UpdateData(upgrades);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        public void UpgradeSelected(VOUpgradeTemplate upgrade)
        {
        }


        private void UpdateUpgrade(UpgradeViewModel vm, VOUpgradeTemplate data, int index)
        {
            vm.Upgrade = data;
        }

        private void ResetUpgrade(UpgradeViewModel vm, int index)
        {
            // Resetting sets the cell's template to null, which hides the cell.
            vm.Upgrade = null;
        }
    }
}
