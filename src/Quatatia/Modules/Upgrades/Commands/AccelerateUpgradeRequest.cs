/*
 * Paid request that finishes a running upgrade at once. After the base payment step it sets the
 * upgrade's completion time to now, and it sends the target id, upgrade id and target type with
 * the request.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
    public class AccelerateUpgradeRequest : BasePaymentRequest<AccelerateUpgradeRequest>
    {
        public const string BUY_OPTION = "finish_upgrade_base";

        private UpgradeModule _upgradeModule;
        private VOUpgrade _upgrade;

        public AccelerateUpgradeRequest(IPrice price, UpgradeModule upgradeModule) : base(price)
        {
            _upgradeModule = upgradeModule;
            // The current upgrade is captured when the request is built, so execution acts on that
            // upgrade even if the module's current upgrade changes in between.
            _upgrade = _upgradeModule.GetCurrentUpgrade();
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            _upgrade.CompletionTime = EpochTime.NOW();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("instance_id", _upgradeModule.UpgradeTarget.Id);
            data.Add("upgrade_id", _upgrade.UpgradeId);
            data.Add("upgrade_target_type", _upgradeModule.UpgradeTargetType);
        }

        public override string CommandName
        {
            get { return "buyAccelerateUpgrade"; }
        }
    }
}
