/*
 * Paid request that ends a breeding slot's cleaning time early. The price is set at construction
 * from the cleaning time left. Executing moves the cleaning time to now and publishes
 * BreedingSlotsChangedMessage.
 */
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;
using System;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Breeding.Commands
{
	public class RefreshBreedingSlotRequest : BasePaymentRequest<RefreshBreedingSlotRequest>
	{
		private VOBreedingSlot _slot;
	
		public RefreshBreedingSlotRequest (VOBreedingSlot slot) : base (CalcPrice(slot), 1)
		{
			_slot = slot;
		}

		public override string CommandName {
			get { return "accelerateBreedingSlotCleaning"; }
		}

		private static IBasePrice CalcPrice(VOBreedingSlot slot) {
			var priceTotal = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IPaymentManager> ().GetBuyOption ("refresh_breeding_slot_base");
			// Same rounding as the animal refresh: whole hours left, rounded up, times the
			// refresh_breeding_slot_base amount. CleaningTime must be non-null here.
			var cooldownInHours = (uint)Math.Ceiling (slot.CleaningTime.GetRemainingSeconds () / 60f / 60f);

			return new VOPrice(priceTotal.Amount * cooldownInHours, priceTotal.Currency);
		}

		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();

			// BreedingBuildingModule treats a slot whose cleaning time has run out as free, so
			// this can bring back its breeding pin.
			_slot.CleaningTime = EpochTime.NOW ();

			_messageBus.Publish (new BreedingSlotsChangedMessage (this));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			base.AddTransferData (data);

  			data.Add ("slot_id", _slot.Id);
		}
	}
}
