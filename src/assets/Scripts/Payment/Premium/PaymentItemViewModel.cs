/*
 * Displays one purchasable premium package. Assigning PaymentConfig rebuilds the title,
 * description, store price, icon, reward list and the bonus and best-price flags, and Buy starts
 * the store purchase for the same package. Text comes from localization keys derived from
 * PackageId, and the price comes from the payment module's store Product. A null config hides the
 * whole object.
 */
using Alvario.Modules.Payment;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using Alvario.Modules.Core;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Payment.Premium
{
    public class PaymentItemViewModel : ViewModelBehavior
	{
		public Text Title;

		public Text Description;

		public Text Price;

        public ListConfig ActionListConfig;

		public Image Icon;

		public GameObject BestPriceFlag;

        private ListProvider<IVisualizableAction, ActionViewModel> _actionListContentProvider;

		public GameObject BonusFlag;
		
		public Text BonusText;

		private VOPaymentConfig _paymentConfig;

		public VOPaymentConfig PaymentConfig
		{
			get
			{
				return _paymentConfig;
			}
			set
			{
				_paymentConfig = value;
				// Every assignment refreshes the view, even when the same config is set again.
				Refresh();
			}
		}

		private void Refresh()
		{
			if(_paymentConfig == null)
			{
				gameObject.SetActive(false);
				return;
			}

			gameObject.SetActive(true);

			PaymentModule paymentModule = ModuleManager.GetModule<PaymentModule>();
			// The Price text uses this store product's localized price string.
			Product product = paymentModule.GetProduct(_paymentConfig.PackageId);
            // Dots become underscores for keys, e.g. PackageId "pack.small" reads
            // "pack_small_name" and "pack_small_desc".
            string packageNameLoca = _paymentConfig.PackageId.Replace(".","_");
            if(Title != null)
            	Title.text = Loca.Get(string.Format("{0}_name", packageNameLoca));
            if(Description != null)
            	Description.text = Loca.Get(string.Format("{0}_desc", packageNameLoca), "amount", _paymentConfig.Value.ToString());
            if(Price != null)
            	Price.text = product.metadata.localizedPriceString;

            SetRewards();

            if (Icon != null)
            {
                if (!string.IsNullOrEmpty(_paymentConfig.IconName))
                {
                    Icon.sprite = IconUtils.GetIcon(_paymentConfig.IconName);
                }
                else
                {
                    // Fallback icon used when the config names none.
                    Icon.sprite = IconUtils.GetIcon("top_offer_chest_simple");
                }
            }
		}

		private void SetRewards()
		{
            if (_actionListContentProvider == null)
            {
                // Created on the first refresh and reused for later configs.
                _actionListContentProvider = new ListProvider<IVisualizableAction, ActionViewModel>(ActionListConfig)
				{
					UpdateDelegate = UpdateAction
				};
			}

			List<IVisualizableAction> visActions = new List<IVisualizableAction>();

			visActions.Add(new GrantBalanceAction { Amount = _paymentConfig.Value, Currency = Currency.Premium });
			// Non-visual actions are dropped and the rest are sorted by SortValue, after the
			// premium amount entry, which always comes first.
			visActions.AddRange(_paymentConfig.Actions.Where(a => a is IVisualizableAction).Cast<IVisualizableAction>().OrderBy(e => e.SortValue));
			
			_actionListContentProvider.UpdateData(visActions);

			if(ActionListConfig != null)
                ActionListConfig.gameObject.SetActive(_actionListContentProvider.DataProvider.Count() > 0);

            int bonusPercent = _paymentConfig.BonusValue;
            bool displayBonus = bonusPercent > 0;

            // A BonusValue of 20 shows "+20%"; zero or less hides the flag.
            BonusFlag.gameObject.SetActive(displayBonus);
            if (BonusFlag.gameObject.activeSelf)
            {
                BonusText.text = "+" + _paymentConfig.BonusValue + "%";
            }
            BestPriceFlag.gameObject.SetActive(_paymentConfig.IsBestPrice);
		}

        private void UpdateAction(ActionViewModel comp, IVisualizableAction data)
        {
            comp.Action = data;
        }

		public void Buy()
		{
			PaymentModule paymentModule = ModuleManager.GetModule<PaymentModule>();
			// PaymentConfig must be set before Buy, since its PackageId names the store product.
			paymentModule.Purchase(_paymentConfig.PackageId);
		}
	}
}
