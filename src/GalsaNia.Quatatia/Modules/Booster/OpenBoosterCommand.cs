/*
 * Opens a booster on the client and reports it to the server. ExecuteCommand rolls the items
 * through the manager, marks the booster opened and records stats. AddTransferData then sends the
 * booster ids together with the ids of the rolled items. When the server answers, ActionDone sets
 * ServerResponded and publishes OpenBoosterValidatedMessage, which ends the game window's wait.
 * The command uses the instant batch type.
 */
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class OpenBoosterCommand : AbstractCommand
    {
        public override string CommandName { get { return "openBooster"; } }

        VOBooster _booster;
        IBoosterManager _boosterManager;

        public OpenBoosterCommand(VOBooster booster, IBoosterManager boosterManager)
        {
            _booster = booster;
            _boosterManager = boosterManager;
            _batchType = BatchType.Instant;
        }

        protected override void ExecuteCommand()
        {
            // The rolled items are based on the booster's stored user level and template.
            _booster.Items = _boosterManager.RollBoosterItems(_booster.UserLevel, (string)_booster.TemplateId).ToArray();
            _booster.Opened = true;

            // Counts both per template and in total.
            _statistics.IncrementStat("booster_opened_" + (string)_booster.TemplateId, 1f);
            _statistics.IncrementStat("booster_opened", 1f);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("booster_instance_id", _booster.Id);
            data.Add("booster_template_id", _booster.TemplateId);
            data.Add("booster_item_ids", _booster.Items.Select(b => b.Id));
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);

            // LateInit checks this flag, so a window opened after the reply does not wait.
            _booster.ServerResponded = true;

            _messageBus.Publish(new OpenBoosterValidatedMessage(this, _booster));
        }
    }
}
