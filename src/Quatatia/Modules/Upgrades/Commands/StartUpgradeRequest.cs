/*
 * Paid request that starts an upgrade from a template, with the price taken from the template.
 * After the base payment step it adds a new, unfinished VOUpgrade to the module's current
 * upgrades, raises "upgrades_started" and publishes UpgradeStartedMessage for the owning entity.
 * It also sends the target id, template id and target type with the request.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Upgrades.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Upgrades.Commands
{
    public class StartUpgradeRequest : BasePaymentRequest<StartUpgradeRequest>
    {
        private UpgradeModule _upgradeModule;
        private VOUpgradeTemplate _upgradeTemplate;

        public StartUpgradeRequest(UpgradeModule upgradable, VOUpgradeTemplate template) : base(template.Price)
        {
            _upgradeModule = upgradable;
            _upgradeTemplate = template;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // The completion time is the template duration counted from now, so a duration of 3600
            // ends one hour later. UpgradeId copies the template id.
            VOUpgrade upgrade = new VOUpgrade()
            {
                CompletionTime = EpochTime.FromDelta(_upgradeTemplate.UpgradeDuration),
                Template = _upgradeTemplate,
                UpgradeId = _upgradeTemplate.Id,
                Finished = false
            };

            _upgradeModule.CurrentUpgrades.Add(upgrade);

            _statistics.IncrementStat("upgrades_started", 1f);

            _messageBus.Publish(new UpgradeStartedMessage(this, _upgradeModule.Owner));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("instance_id", _upgradeModule.UpgradeTarget.Id);
            data.Add("upgrade_id", _upgradeTemplate.Id);
            data.Add("upgrade_target_type", _upgradeModule.UpgradeTargetType);
        }

        public override string CommandName
        {
            get { return "startUpgrade"; }
        }
    }
}
