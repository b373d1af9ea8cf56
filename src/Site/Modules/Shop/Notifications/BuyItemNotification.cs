/*
 * Runs the buy popup for a shop item. ProcessData fills the name, description, icon or product
 * card, and sets the base price. For products it lowers the maximum amount to the remaining buy
 * limit, then sets up the amount pager, total price and buy button. Buy closes the popup once. If
 * the item is unlocked, it asks the shop manager to buy and plays a collect effect toward the
 * warehouse; otherwise it handles the lock reason. That means offering a paid limit extension for
 * decorations, or showing a level, limit or balance message. Services are resolved in
 * registerServices, a buy hint is shown in LateInit and it is hidden again when the popup closes.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Extension.Commands;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Notifications
{
	public class BuyItemNotification : AbstractNotification<BuyItemNotificationData>
	{
		public Text ItemDescription;
		public Text ItemName;
		public Text UserCount;
		public Image Icon;
		public PriceDisplayConfig BaseBuyPrice;
		public GalsaNia.Scripts.Components.AmountPager AmountPager;
		public ProductCardView ProductCardView;
		public Button BuyButton;
		public Button BuyLockedButton;
		public Text BuyButtonText;
		public PriceDisplayConfig TotalBuyPrice;
		public HintViewModel Hint;
		private BuyHandledCallback _buyItemCallback;
		private BuyItemNotificationData _buyData;
		private IUserLevelProvider _userLevel;
		private IProductManager _productManager;
		private IPaymentManager _paymentManager;
		private bool _buying;

		protected override void ProcessData(BuyItemNotificationData data)
		{
			_buyData = data;
			ItemDescription.text = _buyData.Item.DescriptionTranslation;

			int maxBuyCount = _buyData.MaxBuyAmount;

			// Only product items with UseProductView get the product card and the buy-limit clamp;
			// all other items show their plain icon.
			if (_buyData.Item.Type == ShopItemType.Product && _buyData.UseProductView)
			{
				var productData = _buyData.Item as ProductShopInfo;

				if (ProductCardView != null)
				{
					ProductCardView.gameObject.SetActive(true);
					ProductCardView.SetData(productData);
					ItemName.text = productData.Translation;	
				}

				Icon.gameObject.SetActive(false);

				var productInWarehouse = _productManager.GetWarehouse().GetProduct((string)productData.Id);

				// A product not yet in the warehouse counts as zero bought.
				var currentUserItemCount = productInWarehouse != null ? productInWarehouse.BuyCount : 0;

				// Example: MaxBuyAmount 10, a buy limit of 5 at the user's level and 3 already
				// bought give min(10, 2) = 2.
				maxBuyCount = Math.Min(maxBuyCount, productData.GetCurrentBuyLimit(_userLevel.Level.Level) - currentUserItemCount);
			}
			else
			{
				if (ProductCardView != null)
					ProductCardView.gameObject.SetActive(false);
				
				Icon.gameObject.SetActive(true);
				Icon.sprite = _buyData.Item.Icon;
				ItemName.text = _buyData.Item.Translation;	
			}


			// A price supplied in the data overrides the item's own price for both the base and
			// total displays.
			BaseBuyPrice.Price = _buyData.BasicPrice ?? _buyData.Item.Price;
			
			_buyItemCallback = _buyData.BuyCommandAddedCallback;
			// The pager must be set up before RefreshTotalBuyPrice, which reads its CurrentAmount.
			AmountPager.Init(1, maxBuyCount, 1);
			RefreshTotalBuyPrice();
			UpdateBuyButton();
		}

		private void UpdateBuyButton()
		{
			// Only Unlocked shows the working button; every other reason shows the locked button.
			// Reasons without a case below leave its text unchanged.
			var isUnlocked = _buyData.LockedState == ShopItemLockedReason.Unlocked;

			BuyButton.gameObject.SetActive(isUnlocked);
			BuyLockedButton.gameObject.SetActive(!isUnlocked);

			switch (_buyData.LockedState)
			{
				case ShopItemLockedReason.BuyLimitReached:
					BuyButtonText.text = Loca.Get("buy_locked_buy_limit");
					break;
				case ShopItemLockedReason.InsufficientBalance:
					BuyButtonText.text = Loca.Get("buy_locked_insufficient_balance");
					break;
				case ShopItemLockedReason.MinLevel:
					BuyButtonText.text = Loca.Get("buy_locked_min_level");
					break;
			}
		}

		protected override void registerServices()
		{
			base.registerServices();
			_userLevel = _serviceLocator.GetService<IUserLevelProvider>();
			_productManager = _serviceLocator.GetService<IProductManager>();
			_paymentManager = _serviceLocator.GetService<IPaymentManager>();
		}

		protected override void Init()
		{
			base.Init();
			// Clears the guard used by Buy so a freshly initialised popup can buy.
			_buying = false;
		}

		protected override void LateInit()
		{
			base.LateInit();
			// Uses the same "hint_buy" key that OnClosed hides.
			Hint.Config = new HintConfig("hint_buy", Loca.Get("hint_buy"));
			Hint.Refresh();
		}

		public override void OnClosed()
		{
			base.OnClosed();
			_bus.Publish(new HideHintMessage(this, "hint_buy"));
		}

		public void RefreshTotalBuyPrice()
		{
			// The total is the base price paired with the pager's current amount.
			var priceAmount = new PriceAmount(BaseBuyPrice.Price, (uint)AmountPager.CurrentAmount);
			TotalBuyPrice.Price = priceAmount;
			
		}
		
		public void Buy()
		{
			// The flag is never cleared here, so repeated clicks trigger only one buy or lock
			// action.
			if (!_buying)
			{
				_buying = true;
				// The popup closes in both branches, before the purchase or the lock message.
				Close();
				if (_buyData.LockedState == ShopItemLockedReason.Unlocked)
				{
					_serviceLocator.GetService<IShopManager>().BuyItem(_buyData.Item, (uint)AmountPager.CurrentAmount, BaseBuyPrice.Price as IPrice, _buyItemCallback);

					// Flies the item icon from the buy button to the warehouse button, with the
					// bought amount as the count.
					var effect = new CollectEffect(_buyData.Item.Icon, BuyButton.transform.position,
						MenuButtons.Instance.WAREHOUSE_DROP_LOCATION, AmountPager.CurrentAmount, true, "XPSparcleEffect");
					_bus.Publish(new EffectMessage(this, effect));
				}
				else
				{
					HandleLockedReason();
				}
			}
		}

		private void HandleLockedReason()
		{
			switch (_buyData.LockedState)
			{
				case ShopItemLockedReason.BuyLimitReached:
					// The owned product's ExtendedBuyCount sets the price of the extension
					// request.
					var userProduct = _productManager.GetWarehouse().GetProduct((string)_buyData.Item.Id);
					var item = userProduct.ProductTemplate.GetExtensionData<Construction.IConstructionPlan>();
					
					// We can only extend it if it's a decoration
					if (item.Category == Construction.ConstructionCategory.Decoration)
					{
						var request = new ExtendBuyLimitCommand(userProduct);

						// The request runs only when the confirmation popup's accept delegate is
						// invoked.
						request.ShowConfirmationPopup(Loca.Get("popup_extend_buy_limit_title"),
							Loca.Get("popup_extend_buy_limit_content"),
							delegate { _paymentManager.ExecuteRequest(request); },
							_buyData.Item.Icon.name);
					}
					else
					{
						_bus.Publish(new ShowTextMessage(this, Loca.Get("popup_buy_limit_reached_text"), Loca.Get("popup_buy_limit_reached_title"), "icon_attention"));
					}

					break;
				case ShopItemLockedReason.InsufficientBalance:
					var service = ServiceLocator.Instance.GetService<IBalanceProvider>();
					// The alert uses the item's own price, not an override. Default currency maps
					// to a soft failure, and any other currency maps to premium.
					_bus.Publish(service.ShowInsufficientAlert(_buyData.Item.Price, (uint)AmountPager.CurrentAmount, ((IPrice)_buyData.Item.Price).Currency == Currency.Default ? PaymentFailure.Soft : PaymentFailure.Premium));
					break;
				case ShopItemLockedReason.MinLevel:
					_bus.Publish(new ShowTextMessage(this,
						Loca.Get("shop_level_required_text", "level", _buyData.Item.MinLevel.ToString()),
						Loca.Get("shop_level_required_title"), "icon_level"));
					break;
			}
		}
	}
}
