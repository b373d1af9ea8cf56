/*
 * Trigger condition whose progress is the number of extensions currently available to buy, taken
 * from IExtensionManager. It recalculates on bus messages that signal a change in availability or
 * a newly received park.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Extension.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Is fulfilled when the user has X amount of extensions available to buy.")]
    public class ParkExtensionsAvailableCondition : VOCondition
    {
        /// <summary>
        /// Resolved in Init, so CalcProgress relies on Init having run first.
        /// </summary>
        private IExtensionManager _extensionManager;

        public override string GetTaskText()
        {
            return Loca.Get("task_park_extensions_available");
        }

        protected override int CalcProgress()
        {
            // Counts the park data's list of available extension ids, so progress equals the size
            // of that list.
            return this._extensionManager.GetAvailableExtensions().Count();
        }

        protected override void Init()
        {
            this._extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
            // Subscriptions go through Subscribe so the base class keeps them; either message
            // triggers a recalculation.
            this.Subscribe(_bus.Subscribe<AvailableExtensionsChangedMessage>(OnExtensionsChanged));
            this.Subscribe(_bus.Subscribe<ParkMessage>(OnParkReceived));
        }

        private void OnParkReceived(ParkMessage obj)
        {
            RefreshProgress();
        }

        private void OnExtensionsChanged(AvailableExtensionsChangedMessage obj)
        {
            this.RefreshProgress();
        }
    }
}
