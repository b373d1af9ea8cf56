/*
 * Trigger action that, when executed, removes the package whose id is stored in PackageId from the
 * player's unlocked payment packages, using the premium payment manager from the service locator.
 */
using Assets.WonderlandEditor;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment.Premium;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    public class RemovePaymentPackageAction : VOAction
    {
        [JsonProperty("package_id")]
        [TypeConverter(typeof(PaymentPackagesFieldConverter))]
        public string PackageId { get; set; }

        public override void Execute(System.Collections.Generic.Dictionary<GlobalActionParam, object> globalActionParams)
        {
            // RemovePaymentPackage ignores an id that is not unlocked, but it still publishes the
            // change message.
            ServiceLocator.Instance.GetService<IPremiumPaymentManager>().RemovePaymentPackage(PackageId);
        }
    }
}
