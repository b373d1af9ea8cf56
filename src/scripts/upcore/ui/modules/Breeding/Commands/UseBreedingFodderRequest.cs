/*
 * Paid request that feeds fodder to a running breeding, in a default or a premium variant. The
 * price is computed at construction from the male parent's template. Executing records the use on
 * the slot's current breeding and publishes a slot change.
 */
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;
using System;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using System.Linq;
using GalsaNia.Quatatia.Payment.Requests;
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Breeding.Commands
{
	public class UseBreedingFodderRequest : BasePaymentRequest<UseBreedingFodderRequest>
	{
		private VOBreedingSlot _slot;
		private bool _premium;

		public UseBreedingFodderRequest (VOBreedingSlot slot, bool premium = false) : base (CalcPrice(slot, premium), 1)
		{ 
			_slot = slot;
			_premium = premium;
		}

		public override string CommandName {
			get { return "useBreedingFodder"; }
		}

		private static IBasePrice CalcPrice(VOBreedingSlot slot, bool premium) {
			// Needs a running breeding in the slot, and First throws if its male is no longer
			// among the park's animals.
			var male = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInstanceManager>().Main.EntityManager.GetEntitiesOfType (GalsaNia.Quatatia.Park.GameEntityTypeZoo.ANIMALS).First(e => e.GetModule<AnimalDataProvider>().Id == slot.CurrentBreeding.MaleId);
			var animal = male.GetModule<AnimalDataProvider>();

			// Default fodder has a flat price, while premium fodder doubles with each premium use
			// so far. Example: a premium price of 10 after two uses costs 10 × 2² = 40, paid in
			// premium currency.
			var cost = !premium ? animal.Template.DefaultFodderPrice : (uint)(animal.Template.PremiumFodderPrice * Math.Pow(2, slot.CurrentBreeding.UsedPremiumFodderAmount));
	
			return new VOPrice (cost, premium ? Currency.Premium : Currency.Default);
		}

		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();
	
			if (_premium) {
				// Raising the count makes the next premium request cost double. Default use only
				// sets a flag, so its price never changes.
				_slot.CurrentBreeding.UsedPremiumFodderAmount += 1;
			} else {
				_slot.CurrentBreeding.DefaultFodderUsed = true;
			}

			_messageBus.Publish (new BreedingSlotsChangedMessage (this));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			base.AddTransferData (data);

			data.Add ("slot_id", _slot.Id);
			data.Add ("premium", _premium);
		}
	}
}
