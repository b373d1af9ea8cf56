/*
 * Entry button for the special offers. Init subscribes to SpecialOffersChangedMessage. Each
 * message sorts the offers by remaining time and picks the soonest-expiring non-common offer, or
 * else the soonest common one. The button then shows that offer's icon and countdown, wiggles and
 * shows an effect if the offer is new, or hides when the list is empty. A one-second tick
 * refreshes the countdown and, once the chosen offer runs out, hands every expired offer not
 * flagged Expiring to SpecialOfferExpiredCommand. Clicking opens the offers popup through the
 * manager.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
	public class SpecialOffersButton : ViewModelBehavior
	{
		public Text TimeLabel;
		public Animation Animation;
		public GameObject Effect;
		public Image Icon;
		
		private VOSpecialOffer _nextExpiringOffer;
		private ISpecialOffersManager _specialOffers;
		private MessageSubscriptionToken _offerListener;
		private System.Collections.Generic.IEnumerable<VOSpecialOffer> _activeOffers;
		
		protected override void registerServices()
		{
			base.registerServices();
			_specialOffers = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ISpecialOffersManager>();
		}
		
		private void OnSpecialOffersChanged(SpecialOffersChangedMessage obj)
		{
			var offers = obj.Offers;
			
			if (offers.Count() > 0)
			{
				// OrderBy is deferred, so _activeOffers re-reads and re-sorts its source each time
				// it is enumerated, for example in RefreshTimeLabel.
				_activeOffers = offers.OrderBy(e => e.OfferExpirationTime.GetRemainingSeconds());
				// Example: sorted [common 10s, premium 60s] selects the premium offer; [common
				// 10s, common 60s] falls back to the 10s one.
				_nextExpiringOffer = _activeOffers.FirstOrDefault(each => each.OfferType != Alvario.Modules.Payment.PaymentItemCategory.common) ?? _activeOffers.FirstOrDefault();
				initOffers();
			}
			else
			{
				// An empty list hides the button and also stops its effect and animation.
				this.gameObject.SetActiveWithCheck(false);
				if (Effect != null)
					Effect.SetActiveWithCheck(false);
				if (Animation != null)
					Animation.Stop();
			}
		}
		
		private void initOffers()
		{
			this.gameObject.SetActiveWithCheck(true);
			RefreshTimeLabel();
			
			// show animation & effect if the offer is new
			if (Animation != null)
			{
				if (_nextExpiringOffer.IsNew)
				{
					Animation.Play("ButtonScaleWiggle");
					if (Effect != null)
						Effect.SetActiveWithCheck(true);
				}
				else
				{
					Animation.Stop();
					if (Effect != null)
						Effect.SetActiveWithCheck(false);
				}
			}
			
			if (Icon != null)
			{
				Icon.sprite = GalsaNia.Quatatia.Helper.IconUtils.GetIcon("icon_" + _nextExpiringOffer.Id);
			}
		}
		
		public void OnDestroy()
		{
			// Unsubscribing here stops the bus from calling OnSpecialOffersChanged on a destroyed
			// button.
			_bus.Unsubscribe(_offerListener);
		}
		
		protected override void Init()
		{
			base.Init();
			
			// The subscription is made only once, even if Init runs again.
			if (_offerListener == null)
				_offerListener = _bus.Subscribe<SpecialOffersChangedMessage>(OnSpecialOffersChanged);
			
			// No offer has been chosen until a change message arrives, so the button starts
			// hidden.
			if (_nextExpiringOffer == null)
			{
				this.gameObject.SetActiveWithCheck(false);
				return;
			}
			
			this.gameObject.SetActiveWithCheck(true);

			initOffers();

			// only start the timer on load
			if (this.gameObject.activeSelf)
				StartTimer(1f);
		}
		
		protected override void OnTimerTick()
		{
			base.OnTimerTick();
			
			RefreshTimeLabel();
		}
		
		private void RefreshTimeLabel()
		{
			// This needs _nextExpiringOffer to be set; both callers reach it only after an offer
			// has been picked.
			var remainingTime = _nextExpiringOffer.OfferExpirationTime.GetRemainingSeconds();
			TimeLabel.text = DateUtils.timeSpanString(remainingTime, false);

			// handle expired offers
			if (remainingTime <= 0 && !_nextExpiringOffer.Expiring)
			{
				
				// Every offer from the sorted list whose time has run out and that is not flagged
				// Expiring is passed on together, not only the displayed one.
				var expiredOffers = _activeOffers.Where(each => each.OfferExpirationTime.GetRemainingSeconds() <= 0 && !each.Expiring);
				
				var command = new SpecialOfferExpiredCommand(expiredOffers, _specialOffers);
				command.Execute();
			}
		}

		public void ShowSpecialOffers()
		{
			// Opening the popup turns off the "new offer" effect.
			if (Effect != null)
				Effect.SetActiveWithCheck(false);
			
			_specialOffers.Show();
		}
	}
}
