/*
 * Popup listing the offers passed in SpecialOffersNotificationData. ProcessData drops common
 * offers whenever any non-common offer is present. It then shows one offer in a single
 * SpecialOfferViewModel, or several in a swipe list. Buy messages sent upward from offer views
 * reach BuySpecialOffer, which passes the purchase to the manager and closes the popup.
 * OnOfferClicked shows the list and jumps to the clicked offer.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using Alvario.Modules.Payment;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
	public class SpecialOffersNotification : AbstractNotification<SpecialOffersNotificationData>
	{
		public GameObject OfferList;
		public Text Title;
		public SwipeListConfig OffersList;
		private SwipeListContentProvider<SpecialOfferViewModel, VOSpecialOffer> _offersContentProvider;
		public SpecialOfferViewModel SingleOffer;
		
		private ISpecialOffersManager _specialOffers;
		private IEnumerable<VOSpecialOffer> _offers;
		private VOSpecialOffer _selectedOffer;
	
		protected override void registerServices()
		{
			base.registerServices();
			
			_specialOffers = _serviceLocator.GetService<ISpecialOffersManager>();
		}
		
		#region implemented abstract members of NotificationBase
		protected override void ProcessData(SpecialOffersNotificationData data)
		{
			if (_offersContentProvider == null)
			{
				// The provider is created on the first ProcessData call and reused for later data.
				_offersContentProvider = new SwipeListContentProvider<SpecialOfferViewModel, VOSpecialOffer>(OffersList) {
					UpdateDelegate = UpdateOffer,
					ResetDelegate = ResetOffer,
				};
			}
			
			Title.text = Loca.Get("special_offer_notification_title");
			
			// hide common offers as soon as any other offer is present
			if (data.Offers.FirstOrDefault(each => each.OfferType != PaymentItemCategory.common) != null)
			{
				// The filtered sequence is written back into data.Offers. Example: [common,
				// premium] becomes [premium], while [common, common] is left as it is.
				data.Offers = data.Offers.Where(each => each.OfferType != PaymentItemCategory.common);
			}
			
			_offersContentProvider.UpdateData(data.Offers);
			_offers = data.Offers;
			
			// single offer viewmodel / list of offers
			if (_offers.Count() == 1)
			{
				// Exactly one offer uses the single view. Zero or several offers use the list and
				// clear the single view, which hides it.
				SingleOffer.Data = _offers.First();
				OfferList.SetActive(false);
			}
			else
			{
				SingleOffer.Data = null;
				OfferList.SetActive(true);
				OffersList.UpdateDataProvider(_offersContentProvider);
			}
			
			// This re-fetches the manager from the global locator, replacing the instance from
			// registerServices.
			_specialOffers = ServiceLocator.Instance.GetService<ISpecialOffersManager>();
		}
		
		private void UpdateSingleOffer(SpecialOfferPreviewViewModel comp, VOSpecialOffer data)
		{
			comp.Offer = data;
		}
		
		private void ResetPreviewOffer(SpecialOfferPreviewViewModel comp, int index)
		{
			comp.Offer = null;
		}
		
		private void UpdatePreviewOffer(SpecialOfferPreviewViewModel comp, VOSpecialOffer data, int index)
		{
			comp.Offer = data;
		}
		
		private void UpdateOffer(SpecialOfferViewModel comp, VOSpecialOffer data, int index)
		{
			comp.Data = data;
		}
		
		private void ResetOffer(SpecialOfferViewModel comp, int index)
		{
			comp.Data = null;
		}
		
		protected override void Init()
		{
			base.Init();
		}
		#endregion
		
		#region Message Receivers
		public void OnOfferClicked(VOSpecialOffer offer)
		{
			OfferList.SetActive(true);
			_selectedOffer = offer;
			// The jump target is matched by reference equality in FindSelectedOffer.
			_offersContentProvider.JumpToItem(FindSelectedOffer);
		}
		
		private bool FindSelectedOffer(VOSpecialOffer data)
		{
			return data == _selectedOffer;
		}
		
		public void BuySpecialOffer(VOSpecialOfferTemplate template)
		{
			// The template's id is mapped to the first shown offer with that id; the result is
			// null if none is shown.
			_selectedOffer = _offers.FirstOrDefault(each => each.Id == template.Id);
			BuySpecialOffer(_selectedOffer);
		}
		
		public void BuySpecialOffer(VOSpecialOffer offer)
		{
			_specialOffers.BuySpecialOffer(offer);
			// The popup closes right after handing off, since the manager shows its own
			// confirmation popup.
			Close();
		}
		
		#endregion
	}
}
