/*
 * A payment request that buys a booster of one template. When the request executes, it adds the
 * booster through the booster manager and keeps the result in AddedBooster. The transfer data then
 * reports the template id and the new booster's instance id under the command name "buyBooster".
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BuyBoosterRequest : BasePaymentRequest<BuyBoosterRequest>
    {
        private IBoosterTemplate _template;
        private IBoosterManager _manager;

        private IBooster _addedBooster;
        private MongoId _id;

        public override string CommandName
        {
            get { return "buyBooster"; }
        }

        public IBooster AddedBooster { get { return _addedBooster; } }

        /// <summary>
        /// The amount defaults to 1 and is only passed to the base request. ExecuteCommand adds a
        /// single booster whatever the amount.
        /// </summary>
        public BuyBoosterRequest(IBoosterManager manager, IBoosterTemplate template, IBasePrice price, uint amount = 1) : base(price, amount)
        {
            _manager = manager;
            _template = template;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // Creates the local booster, so its id is known before the transfer data is built.
            _addedBooster = _manager.AddBooster(_template.Id);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("template_id", _template.Id);
            // Reads _addedBooster, which only ExecuteCommand sets. This relies on ExecuteCommand
            // having run first.
            data.Add("booster_instance_id", _addedBooster.Id);
        }
    }
}
