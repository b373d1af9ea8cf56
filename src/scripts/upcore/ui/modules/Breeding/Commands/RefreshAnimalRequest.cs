/*
 * Paid request that ends an animal's breeding cooldown at once. Its price is fixed when the
 * request is built and scales with the cooldown left. Executing resets the cooldown to now and
 * announces the animal on the bus.
 */
using System;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Breeding.Messages;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Breeding.Commands
{
	public class RefreshAnimalRequest : BasePaymentRequest<RefreshAnimalRequest>
	{
		private AnimalDataProvider _animal;

		public RefreshAnimalRequest (AnimalDataProvider animal) : base (CalcRefreshPrice(animal), 1)
		{
			_animal = animal;
		}

		public override string CommandName {
			get { return "refreshAnimal"; }
		}
			
		private static IBasePrice CalcRefreshPrice(AnimalDataProvider animal) {
			var priceTotal = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IPaymentManager> ().GetBuyOption ("refresh_animal_base");
			// The remaining cooldown is rounded up to whole hours and multiplies the
			// refresh_animal_base price. Example: 90 minutes left is 1.5 hours, rounded up to 2,
			// so the price is twice the base amount. Exactly zero seconds left gives a price of
			// zero.
			var cooldownInHours = (uint)Math.Ceiling (animal.Data.BreedingCooldown.GetRemainingSeconds () / 60f / 60f);

			return new VOPrice(priceTotal.Amount * cooldownInHours, priceTotal.Currency);
		}

		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();

			// Ends the cooldown by setting it to the current time.
			_animal.Data.BreedingCooldown = EpochTime.NOW ();

			_messageBus.Publish(new AnimalRefreshedMessage(this, _animal));
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			base.AddTransferData (data);

			data.Add ("animal_id", _animal.Id);
		}
	}
}
