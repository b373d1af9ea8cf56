/*
 * Trigger condition that reports progress 1 while a given package id is absent from the premium
 * payment manager's unlocked packages, and 0 once it is present. Init resolves the manager and
 * subscribes to unlock-change messages, so progress is recomputed whenever the unlocked set
 * changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Checks if a certain payment package is NOT active")]
    public class PaymentPackageNotActiveCondition : VOCondition
    {
        IPremiumPaymentManager _premiumPaymentManager;

        public PaymentPackageNotActiveCondition()
        {
        }

        [JsonProperty("package_id"), TypeConverter(typeof(global::Assets.WonderlandEditor.PaymentPackagesFieldConverter))]
        public string PackageId { get; set; }

        protected override int CalcProgress()
        {
            // Relies on Init having set _premiumPaymentManager; the first package with a matching
            // id wins, and no match yields null.
            VOPaymentPackage package = _premiumPaymentManager.UnlockedPackages.FirstOrDefault(each => each.Id == PackageId);

            if(package != null)
            {
                return 0;
            }
            return 1;
        }

        protected override void Init()
        {
            _premiumPaymentManager = ServiceLocator.Instance.GetService<IPremiumPaymentManager>();
            Subscribe(_bus.Subscribe<UnlockedPaymentPackagesChangedMessage>(OnPaymentPackagesChanged));
        }

        void OnPaymentPackagesChanged(UnlockedPaymentPackagesChangedMessage msg)
        {
            // Recomputes CalcProgress; the message contents are not read.
            RefreshProgress();
        }

        public override string GetTaskText()
        {
            return string.Empty;
        }
    }
}
