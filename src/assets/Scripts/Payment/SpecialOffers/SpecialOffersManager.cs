/*
 * Holds the special offer templates loaded by the "payment"/"getSpecialOffers" template request,
 * plus the list of active offers. User data replaces that list, Add methods fill it and the Remove
 * methods shrink it. Every change publishes a SpecialOffersChangedMessage with the same list
 * object, which the button and trigger conditions react to. Adding offers, or user data with a new
 * offer, publishes a ShowPopupMessage for SpecialOffersNotification. Buying shows a confirmation
 * popup and, on confirmation, gives a BuySpecialOfferRequest to the payment manager. Offer ids are
 * resolved through _templates, so templates must be loaded before offers are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using Alvario.Modules.Payment;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
	public class SpecialOffersManager : InitializableService, ISpecialOffersManager, ITemplateRequester
	{
		public IEnumerable<VOSpecialOfferTemplate> Templates { get { return _templates; } }

		private List<VOSpecialOfferTemplate> _templates;
		private List<VOSpecialOffer> _activeSpecialOffers;
		private IPaymentManager _paymentManager;
		
		public SpecialOffersManager(IMessageBus messageBus, IPaymentManager paymentManager)
		: base(messageBus)
		{
			_paymentManager = paymentManager;
			_activeSpecialOffers = new List<VOSpecialOffer>();
			
			_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
		}
		
		private void OnUserReceived(UserDataReceivedMessage msg)
		{
			// This swaps in the user data's list object; later Add, Clear and Remove calls change
			// that same object.
			_activeSpecialOffers = msg.UserData.SpecialOffers;
			_bus.Publish<SpecialOffersChangedMessage>(new SpecialOffersChangedMessage(this, _activeSpecialOffers));
			// Every active offer needs a loaded template here, because the template's PackageType
			// is read without a null check.
			CheckForDeprecation();
			
			if (_activeSpecialOffers.Count > 0)
			{
				// The popup opens on login only if at least one active offer is new.
				var newOffer = _activeSpecialOffers.FirstOrDefault(each => each.IsNew);
				if (newOffer != null)
					Show();
			}
		}
		
		private void CheckForDeprecation()
		{
			var deprecatedOffers = new List<VOSpecialOffer>();
			foreach (var offer in _activeSpecialOffers)
			{
				var template = GetTemplate(offer.Id);
				if (template.PackageType == PaymentItemCategory.deprecated)
				{
					deprecatedOffers.Add(offer);
				}
			}
			
			// remove deprecated offers
			if (deprecatedOffers.Count > 0)
			{
				var command = new SpecialOfferExpiredCommand(deprecatedOffers, this);
				command.Execute();
			}
		}
		
		public void AddSpecialOffers(List<VOSpecialOffer> specialOffers)
		{
			// The contents are replaced in place rather than swapping the reference, so anyone
			// holding the list sees the new offers.
			_activeSpecialOffers.Clear();
			_activeSpecialOffers.AddRange(specialOffers);
			_bus.Publish<SpecialOffersChangedMessage>(new SpecialOffersChangedMessage(this, _activeSpecialOffers));
			if (_activeSpecialOffers.Count > 0)
				Show();
		}

		public void AddSpecialOffer(string specialOfferId)
		{
			var template = _templates.FirstOrDefault( each => each.Id == specialOfferId);
			// The template must exist. The expiry is derived from the template Duration, and the
			// offer type is copied from the template's PackageType.
			_activeSpecialOffers.Add(new VOSpecialOffer { Id = template.Id, OfferExpirationTime = EpochTime.FromDelta(template.Duration), OfferType = template.PackageType});
			_bus.Publish<SpecialOffersChangedMessage>(new SpecialOffersChangedMessage(this, _activeSpecialOffers));
			if (_activeSpecialOffers.Count > 0)
				Show();
		}

		public void RemoveSpecialOffer(string specialOfferId)
		{
			// Only the first offer with this id is removed.
			var foundOffer = _activeSpecialOffers.FirstOrDefault( each => each.Id == specialOfferId);
			if (foundOffer != null)
				RemoveSpecialOffer(foundOffer);
		}
		
		public void RemoveUniqueSpecialOffers(string specialOfferId)
		{
			// The template lookup only checks that the id is known; the active offer with the same
			// id is then removed.
			var template = _templates.FirstOrDefault(each => each.Id == specialOfferId);
			if (template != null)
			{
				RemoveSpecialOffer(template.Id);
			}
		}
		
		public VOSpecialOfferTemplate GetTemplate(string id)
		{
			return _templates.FirstOrDefault(each => each.Id == id);
		}
		
		public List<VOSpecialOffer> GetActiveSpecialOffers()
		{
			// This returns the live list, so callers see later changes and must not rely on it
			// staying the same.
			return _activeSpecialOffers;
		}
		
		public void RemoveSpecialOffer(VOSpecialOffer offer)
		{
			// List.Remove drops the first equal element, and the change message is published even
			// when nothing was removed.
			_activeSpecialOffers.Remove(offer);
			_bus.Publish<SpecialOffersChangedMessage>(new SpecialOffersChangedMessage(this, _activeSpecialOffers));
		}
		
		public void ClearAllSpecialOffers()
		{
			_activeSpecialOffers.Clear();
			_bus.Publish<SpecialOffersChangedMessage>(new SpecialOffersChangedMessage(this, _activeSpecialOffers));
		}
		
		public void RemoveSpecialOffers(IEnumerable<VOSpecialOffer> offers)
		{
			foreach (var offer in offers)
			{
				_activeSpecialOffers.Remove(offer);
			}
			_bus.Publish<SpecialOffersChangedMessage>(new SpecialOffersChangedMessage(this, _activeSpecialOffers));
		}
		
		public void RemoveOffersOfType(PaymentItemCategory offerType)
		{
			// RemoveAll drops every offer of the given type, not just the first.
			_activeSpecialOffers.RemoveAll(each => each.OfferType == offerType);
			_bus.Publish<SpecialOffersChangedMessage>(new SpecialOffersChangedMessage(this, _activeSpecialOffers));		
		}
		
		public void BuySpecialOffer(VOSpecialOffer offer)
		{
			var template = GetTemplate(offer.Id);
			
			var request = new BuySpecialOfferRequest(offer, template.BasePrice);
			// The request is built before the popup and captured by the confirm callback, which
			// ignores its argument. Cancelling does nothing.
			request.ShowConfirmationPopup(Loca.Get("popup_buy_special_offer_title"), Loca.Get("popup_buy_special_offer_content", "offerName", Loca.Get("offer_" + offer.Id + "_title")), (_) => {
				_paymentManager.ExecuteRequest(request);
			}, null, null, "alert_button_yes");
		}
		
		public void Show()
		{
			// The popup gets the live active list, so it reflects the list as it is when
			// enumerated.
			var data = new SpecialOffersNotificationData
			{
				Offers = _activeSpecialOffers,
			};
			
			var noteConfig = new NotificationConfig(typeof(SpecialOffersNotification), null, data);
			var showPopupMessage = new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, noteConfig);
			_bus.Publish(showPopupMessage);	
		}
		
		protected override void DeInitializeSelf()
		{
			IsInitializedSelf = false;
		}

		protected override void InitializeSelf()
		{
			IsInitializedSelf = true;
		}
		
		#region ITemplateRequester implementation
		
		public ITemplateRequest GetRequest()
		{
			// Loaded templates arrive in HandlePrototypes, which replaces _templates whether they
			// came from cache or not.
			return new TemplateRequest<List<VOSpecialOfferTemplate>>(HandlePrototypes, "payment", "getSpecialOffers");
		}

		private void HandlePrototypes(List<VOSpecialOfferTemplate> result, bool loadedFromCache)
		{
			_templates = result;
		}
		
		#endregion
	}
}
