/*
 * Unity view model for one special-offer preview card. Assigning Offer redraws the card: a null
 * offer hides the GameObject. Otherwise the card looks up the offer's template, fills the
 * localized title, description and price texts, and switches between the default and highlighted
 * object groups by the template's featured type. Clicks are forwarded up the hierarchy with the
 * offer as the argument.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using UnityEngine.UI;
using UnityEngine;
using Alvario.Modules.Payment;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class SpecialOfferPreviewViewModel : ViewModelBehavior
    {
        public Text Title;
        public Text Description;
        public Text PriceTextDefault;
        public Text PriceTextSpecial;
		public List<GameObject> defaultObjects;
		public List<GameObject> specialObjects;

        VOSpecialOffer _offer;
        ISpecialOffersManager _specialOffersManager;

        public VOSpecialOffer Offer
        {
            get { return _offer; }
            set
            {
                _offer = value;
                Refresh();
            }
        }

        public void OnClick()
        {
            // SendMessageUpwards calls the named method on every MonoBehaviour of this GameObject
            // and its ancestors, so a parent list or window handles the click.
            SendMessageUpwards("OnOfferClicked", _offer);
        }
        
        public void OnBuyClicked()
        {
            SendMessageUpwards("BuySpecialOffer", _offer);
        }
        // Private methods //

        void Refresh()
        {
            if (_offer == null)
            {
                gameObject.SetActive(false);
                return;
            }            
            else
            {
                gameObject.SetActive(true);
                if (_specialOffersManager == null)
                {
                    // Resolved on the first non-null offer and cached for later redraws.
                    _specialOffersManager = _serviceLocator.GetService<ISpecialOffersManager>();
                }

                var offerTemplate = _specialOffersManager.GetTemplate(Offer.Id);

                if (Title != null)
                {
                    // Keys are built from the id; for example, offer id 42 reads "offer_42_title"
                    // and "offer_42_description".
                    Title.text = Loca.Get("offer_" + _offer.Id + "_title");
                }
                if (Description != null)
                {
                    Description.text = Loca.Get("offer_" + _offer.Id + "_description");
                }
                if (PriceTextDefault != null)
                {
                    PriceTextDefault.text = Loca.Get("payment_offer_text_offer", "offer", offerTemplate.BasePrice.Amount.ToString());
				}
				if (PriceTextSpecial != null)
				{
					// Both price labels show the same base price amount in the same localized
					// string.
					PriceTextSpecial.text = Loca.Get("payment_offer_text_offer", "offer", offerTemplate.BasePrice.Amount.ToString());
				}

				SetOfferQuality(offerTemplate.FeatureType);
            }
		}

		/// <summary>
		/// None activates only defaultObjects, and Featured or Special activates only
		/// specialObjects; any other value hides both groups.
		/// </summary>
		void SetOfferQuality(FeaturedType type)
		{
			foreach (var item in defaultObjects)
			{
				item.SetActive(type == FeaturedType.None);
			}
			foreach (var item in specialObjects)
			{
				item.SetActive(type == FeaturedType.Featured || type == FeaturedType.Special );
			}
		}
    }
}
