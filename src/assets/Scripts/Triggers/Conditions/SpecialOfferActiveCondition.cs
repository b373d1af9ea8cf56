/*
 * Trigger condition on the active special offers. OfferId is a specific offer id or the special
 * value "None" or "Any". It rechecks once all services report initialization, and again whenever
 * the special offers manager publishes a change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	/// <summary>
	/// Special offer condition.
	/// </summary>
	[Serializable]
	public class SpecialOfferActiveCondition : VOCondition
	{
		[TypeConverter(typeof(SpecialOffersFieldConverter))]
		public string OfferId { get; set; }

		#region implemented abstract members of VOCondition

		protected override int CalcProgress()
		{
			// This always returns 0; Progress is instead set directly in CheckActiveSpecialOffers.
			return 0;
		}

		protected override void Init()
		{
			Subscribe(_bus.Subscribe<SpecialOffersChangedMessage>(OnSpecialOffersChanged));
			Subscribe(_bus.Subscribe<AllInitializedMessage>(OnAllInitialized));
		}

		private void OnAllInitialized(AllInitializedMessage obj)
		{
			CheckActiveSpecialOffers();
		}

		private void CheckActiveSpecialOffers()
		{
			IEnumerable<VOSpecialOffer> offers = ServiceLocator.Instance.GetService<ISpecialOffersManager>().GetActiveSpecialOffers();
			
			// "None" is met when no offers are active, and "Any" when at least one is. Otherwise,
			// for example "None" while offers exist, the id search below runs.
			if (offers.Count() == 0 && OfferId == "None")
			{
				Progress = 1;
			}
			else if (offers.Count() > 0 && OfferId == "Any")
			{
				Progress = 1;
			}
			else
			{ 
				var offerAvailable = false;
				// check if the offer id is in the current offers
				foreach (var each in offers)
				{
					if (each.Id == OfferId)
					{
						offerAvailable = true;
					}
				}
				
				// If NotCondition is false and the id is found, Progress becomes 1. If
				// NotCondition is true and the id is missing, Progress becomes 0. Any other
				// combination leaves Progress unchanged.
				if (offerAvailable && !NotCondition)
				{
					Progress = 1;
				}
				else if (!offerAvailable && NotCondition)
				{
					Progress = 0;
				}
			}
		}
		
		private void OnSpecialOffersChanged(SpecialOffersChangedMessage msg)
		{
			// Only change messages sent by a special offers manager trigger a recheck.
			if (msg.Sender is ISpecialOffersManager)
				CheckActiveSpecialOffers();
		}

		public override string GetTaskText ()
		{
			return string.Empty;
		}

		#endregion
	}
}
