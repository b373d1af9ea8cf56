/*
 * Pays to finish a running breeding at once. The price scales with the remaining breeding time,
 * and executing the request ends the wait and announces the slot change. The slot id is added to
 * the transfer data.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using System;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Breeding.Commands
{
    public class AccelerateBreedingRequest : BasePaymentRequest<AccelerateBreedingRequest>
    {
        VOBreedingSlot _slot;
       
        public AccelerateBreedingRequest(VOBreedingSlot slot) : base(CalcPrice(slot), 1)
        {
            _slot = slot;
        }

        public override string CommandName
        {
            get { return "accelerateBreeding"; }
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before an instance exists.
        /// Remaining seconds are divided by 3600 and rounded up: 5400 seconds gives 1.5, which
        /// rounds to 2, so the price is twice the base option's amount in its currency.
        /// </summary>
        static IBasePrice CalcPrice(VOBreedingSlot slot)
        {
            var _paymentMananger = ServiceLocator.Instance.GetService<IPaymentManager>();
            var optionCents = _paymentMananger.GetBuyOption("accelerate_breeding_base");
            var remainingMinutes = (uint)(Math.Ceiling(slot.CurrentBreeding.BreedingTime.GetRemainingSeconds() / 60f / 60f));
            var price = new VOPrice(optionCents.Amount * remainingMinutes, optionCents.Currency);
            return price;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // Replaces the breeding time with the current moment after the base payment step, and
            // the message then tells listeners the slots changed.
            this._slot.CurrentBreeding.BreedingTime = EpochTime.NOW();

            _messageBus.Publish(new BreedingSlotsChangedMessage(this));

        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("slot_id", this._slot.Id);
        }
    }
}
