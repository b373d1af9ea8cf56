/*
 * Shows one special offer. Setting Data looks up the offer's template through the special offers
 * manager, then fills the reward list, price, discount badge, icon and localized texts from it.
 * Setting Data to null hides the object instead. A one-second timer started in LateInit redraws
 * the remaining-time label from the expiration time cached during Refresh. The buy button sends
 * "BuySpecialOffer" with the current offer up the hierarchy, where SpecialOffersNotification can
 * receive it.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
	public class SpecialOfferViewModel : ViewModelBehavior
	{
		public Text OfferTitle;
		public Text OfferDesc;
		public Text SignText;
		public Text Time;
		public Text OrgPriceText;
		public Image Icon;
		
		public PriceDisplayConfig PriceButton;
		public GameObject BonusFlag;
		public Text BonusText;
		
		public SwipeListConfig RewardsList;
		private SwipeListContentProvider<ActionViewModel, IVisualizableAction> _rewardsContentProvider;
		
		private ISpecialOffersManager _specialOffers;
		
		private VOSpecialOffer _data;
		
		public VOSpecialOffer Data
		{
			get { return _data; }
			set
			{
				// Refresh must run before RefreshTexts, because RefreshTexts reads the _template
				// that Refresh sets.
				_data = value;
				Refresh();
				RefreshTexts();
			}
		}
		
		private VOSpecialOfferTemplate _template;
		
		private EpochTime _time;
		
		#region implemented abstract members of ViewModelBehavior
		protected override void Init ()
		{
			base.Init();
			
			_specialOffers = ServiceLocator.Instance.GetService<ISpecialOffersManager>();
			
			// The provider is built only once, because Init can run a second time when Refresh
			// calls it.
			if (_rewardsContentProvider == null)
			{
				_rewardsContentProvider = new SwipeListContentProvider<ActionViewModel, IVisualizableAction>(RewardsList) {
					UpdateDelegate = UpdateReward,
					ResetDelegate = ResetReward,
				};
			}
		}

		protected override void LateInit()
		{
			base.LateInit();
			StartTimer(1f);
		}

		private void UpdateReward(ActionViewModel comp, IVisualizableAction data, int index)
		{
			comp.Action = data;
		}
		
		private void ResetReward(ActionViewModel comp, int index)
		{
			comp.Action = null;
		}
		
		#endregion
		
		/// <summary>
		/// Data is set, so lets set all buttons.
		/// </summary>
		private void Refresh()
		{
			// Data can be set by a parent list before this component has initialized, so Init is
			// forced here to fetch the manager and build the reward provider.
			if (_specialOffers == null)
				Init();
			
			if (Data == null)
			{
				this.gameObject.SetActive(false);
				StopTimer();
				_time = null;
			}
			else
			{
				this.gameObject.SetActive(true);
				_template = _specialOffers.GetTemplate(Data.Id);
				
				// Only template actions that implement IVisualizableAction are shown as rewards;
				// other actions are skipped.
				var actions = _template.Actions.Where(e => e is IVisualizableAction).Cast<IVisualizableAction>();
				_rewardsContentProvider.UpdateData(actions);
				RewardsList.UpdateDataProvider(_rewardsContentProvider);
				
				if (PriceButton != null)
					PriceButton.Price = _template.BasePrice;
				
				if (Time != null)
					_time = _specialOffers.GetActiveSpecialOffers().First(e => e.Id == _template.Id).OfferExpirationTime;

				// The badge shows only when the original price is above the base price amount.
				BonusFlag.gameObject.SetActive(_template.OriginalPrice > _template.BasePrice.Amount);
				
				if (BonusFlag.gameObject.activeSelf && _template.OriginalPrice > 0)
				{
					// Example: OriginalPrice 20 and Amount 15 give 5 / (20/100f) = 25, so the text
					// is "-25%". Floor turns 33.3 into 33. The OriginalPrice > 0 check keeps the
					// divisor from being zero.
					BonusText.text = "-" + Mathf.Floor(((_template.OriginalPrice - _template.BasePrice.Amount) / (_template.OriginalPrice / 100f))) + "%";
				}
				
				if (Icon != null)
					Icon.sprite = IconUtils.GetIcon("icon_" + _template.Id + "_large");
			}
		}
		
		protected override void OnTimerTick()
		{
			base.OnTimerTick();
			
			// _time stays null when there is no Time label or no data, so a tick then does
			// nothing.
			if (_time != null)
				Time.text = DateUtils.timeSpanString(_time.GetRemainingSeconds(), false);
		}
		
		private void RefreshTexts()
		{
			// _template stays null until Data has been set to a non-null offer at least once.
			if (_template != null)
			{
				if (OfferTitle != null)
					OfferTitle.text = Loca.Get("offer_" + _template.Id + "_title");
				
				if (OfferDesc != null)
					OfferDesc.text = Loca.Get("offer_" + _template.Id + "_description");
				
				if (SignText != null)
					SignText.text = Loca.Get("offer_" + _template.Id + "_sign_text");
				
				if (OrgPriceText != null)
					OrgPriceText.text = Loca.Get("special_offer_original_price_text", "amount", _template.OriginalPrice.ToString());
			}
		}	

		//callback function of an UI button, therefore public
		public void OnBuyClicked()
		{
			// SendMessageUpwards calls BuySpecialOffer on components of this GameObject and all of
			// its ancestors.
			SendMessageUpwards("BuySpecialOffer", _data);
		}
	}
}
