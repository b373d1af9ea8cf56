/*
 * Paid request that starts a breeding of a male and a female in a given slot. Its price and
 * duration both come from the male's template. Executing fills the slot's current breeding,
 * publishes a slot change and opens the breeding slots window on that slot.
 */
using System;
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Breeding.Commands
{
	public class StartBreedingRequest : BasePaymentRequest<StartBreedingRequest>
	{
		private EnclosureDataProvider _enclosure;
		private AnimalDataProvider _male;
		private AnimalDataProvider _female;
		private VOBreedingSlot _breedingSlot;

		/// <summary>
		/// The price is the male template's BreedingPrice; the female's template plays no part in
		/// price or duration.
		/// </summary>
		public StartBreedingRequest (EnclosureDataProvider enclosure, AnimalDataProvider male, AnimalDataProvider female, VOBreedingSlot breedingSlot) : base (male.Template.BreedingPrice, 1)
		{
			_enclosure = enclosure;
			_male = male;
			_female = female;
			_breedingSlot = breedingSlot;
		}

		public override string CommandName {
			get { return "startBreeding"; }
		}

		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();

			// The breeding time ends the male template's BreedingDuration after now. Once it has
			// run out, BreedingBuildingModule raises its finished pin for this slot.
			_breedingSlot.CurrentBreeding = new VOBreedingProcess () {
				BreedingTime = EpochTime.FromDelta( (uint)_male.Template.BreedingDuration ),
				EnclosureId = _enclosure.Id,
				MaleId = _male.Id,
				FemaleId = _female.Id,
				Random = UpRand.Get(101)
			};

			_messageBus.Publish (new BreedingSlotsChangedMessage (this));

			// The window is opened only after the slot change is published.
			GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IBreedingManager>().ShowBreedingSlotsWindow(_breedingSlot);
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			base.AddTransferData (data);

			data.Add ("slot_id", _breedingSlot.Id);
			data.Add ("enclosure_id", _enclosure.Id);
			data.Add ("male_id", _male.Id);
			data.Add ("female_id", _female.Id);
		}
	}
}
