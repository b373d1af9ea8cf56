/*
 * Paid request that unlocks a breeding slot at a price chosen by the caller and then publishes a
 * slot change; the slot and template ids go to the transfer data.
 */
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment.Messages;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Breeding.Commands
{
	public class UnlockBreedingSlotRequest : BasePaymentRequest<UnlockBreedingSlotRequest>
	{
		private VOBreedingSlot _slot;
		private VOBreedingSlotTemplate _template;
		
		/// <summary>
		/// Unlike the other breeding requests, this one does not compute its price.
		/// </summary>
		public UnlockBreedingSlotRequest (
			VOBreedingSlot slot, VOBreedingSlotTemplate template, GalsaNia.Quatatia.Payment.IBasePrice price) : base (price, 1)
		{
			_slot = slot;
			_template = template;
		}

		public override string CommandName {
			get { return "unlockBreedingSlot"; }
		}

		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();

			// An unlocked slot becomes eligible for BreedingBuildingModule's free-slot pin.
			_slot.Locked = false;
			
			_messageBus.Publish (new BreedingSlotsChangedMessage (this));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			base.AddTransferData (data);

			data.Add ("slot_id", _slot.Id);
			data.Add ("template_id", _template.Id);
		}
	}
}
