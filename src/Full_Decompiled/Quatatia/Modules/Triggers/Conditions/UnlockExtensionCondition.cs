/*
 * Trigger condition that is fulfilled once the user owns the extension named by extension_id.
 * Progress comes from the extension manager's ownership check, and a ParkExtendedMessage for the
 * same id raises it by one.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public class UnlockExtensionCondition : VOCondition
    {
        [NonSerialized] private IExtensionManager _extensionManager;

        /// <summary>
        /// A target of 1 matches the 0-or-1 value CalcProgress returns.
        /// </summary>
        public UnlockExtensionCondition()
        {
            this.Target = 1;
        }

        protected override void Init()
        {
            this.Subscribe(_bus.Subscribe<ParkExtendedMessage>(OnParkExtended));
            this._extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
        }

        /// <summary>
        /// Only a message whose id equals extension_id counts; any other extension leaves progress
        /// unchanged.
        /// </summary>
        private void OnParkExtended(ParkExtendedMessage msg)
        {
            if (this.extension_id == msg.ExtensionId)
            {
                this.Progress += 1;
            }
        }

        protected override int CalcProgress()
        {
            // Returns 1 when the id is in the park's unlocked list and 0 otherwise, including when
            // there is no park data yet.
            return !this._extensionManager.HasUserExtension(this.extension_id) ? 0 : 1;
        }

        public override string GetTaskText()
        {
            return Loca.Get("condition_text_unlock_extension");
        }

        /// <summary>
        /// The converter supplies the editor's choice of extension ids for this property.
        /// </summary>
        [TypeConverter(typeof(ExtensionFieldConverter))] public string extension_id { get; set; }
    }
}
