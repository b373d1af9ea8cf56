/*
 * Trigger action that asks the premium payment manager from the service locator to unlock the
 * package whose id was loaded from "package_id"; the global action parameters are ignored.
 */
using GalsaNia.Quatatia.Payment.Premium;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    public class UnlockPaymentPackageAction : VOAction
    {
        public UnlockPaymentPackageAction()
        {
        }

        [JsonProperty("package_id"), TypeConverter(typeof(global::Assets.WonderlandEditor.PaymentPackagesFieldConverter))]
        public string PackageId { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            ServiceLocator.Instance.GetService<IPremiumPaymentManager>().UnlockPaymentPackage(PackageId);
        }
    }
}
