/*
 * Tracks the user's currency balance and routes price checks, payments and shortfall alerts to a
 * validator registered per PriceType. It registers itself as the validator for Balance prices
 * during initialization. The balance is rebuilt whenever a UserDataReceivedMessage arrives, and
 * buy options are filled from a "Payment/getBuyOptions" template request. Composite prices are
 * split into sub-prices, each handed to its own type's validator, and PriceAmount wrappers
 * multiply their Count into the requested amount. ExecuteRequest ties these together by giving a
 * request this manager as its balance and running it only when its price validates.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.User.Level;
using System;
using System.Linq;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment.Premium;

namespace GalsaNia.Quatatia.Payment
{
	public class PaymentManager : InitializableService, IPaymentManager, IBalanceProvider, IPriceValidator, ITemplateRequester
	{
		private IUserLevelProvider _levelProvider;

		/// <summary>
		/// Buy options keyed by their Id; stays null until the first getBuyOptions response
		/// arrives.
		/// </summary>
		private Dictionary<string, VOBuyOption> _buyOptions;

		private bool _balanceLoaded = false;

		private int _buyOptionsLoaded = 0;

		private int _buyOptionsToLoad;
		
		private IBalance _balance;

		private const int EN_NOTIFICATION_TYPE_PAYMENT_SUCCESSFUL = 170;

		private ILocalization _loca;

		private IUserManager _userManager;

		/// <summary>
		/// One validator per PriceType; RegisterValidator rejects a second one for the same type.
		/// </summary>
		private Dictionary<PriceType, IPriceValidator> _validators;

		private IStatistics _statistics;

		public PaymentManager(IMessageBus bus) : base(bus)
		{
			_validators = new Dictionary<PriceType, IPriceValidator>();
		}

		public PaymentManager(IUserLevelProvider levelProvider, IMessageBus bus, ILocalization loca, IUserManager userManager, IStatistics statistics) : this(bus)
		{
			_levelProvider = levelProvider;
			_loca = loca;
			_userManager = userManager;
			_statistics = statistics;
            // Subscribed once here; every later user-data message replaces the balance.
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
		}

		public override int PriorityNum {
			get {
				return 7;
			}
		}

		public uint GetBalance(Currency currency)
		{
			// Returns 0 for every currency until user data has built the balance.
			return _balance == null ? 0 : _balance.GetBalance(currency);
		}
		
		protected override IEnumerable<IInitializable> Dependencies {
			get {
				// These services are initialized before this one.
				return new List<IInitializable>() { _loca, _userManager };
			}
		}

		protected override void InitializeSelf() {
			// Because of this registration, InitializeSelf must be paired with DeInitializeSelf
			// before it runs again, or the duplicate check in RegisterValidator throws.
			RegisterValidator(this, PriceType.Balance);
			RefreshPaymentPrototypes();
			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf() {
			// Clears every validator, including those registered by other services.
			_validators.Clear();
		}

		public IPrice GetBuyOption(string identifier) {
			// Throws both for unknown identifiers and before any buy options have loaded;
			// HasBuyOption checks the same conditions without throwing.
			if (_buyOptions == null || !_buyOptions.ContainsKey(identifier)) {
				throw new Exception("Unknown BuyOption " + identifier);
			}
			return _buyOptions[identifier].Price;
		}

		public bool HasBuyOption(string identifier) {
			return _buyOptions != null && _buyOptions.ContainsKey(identifier);
		}

		public bool ExecuteRequest(IPaymentRequest request) {
			// The request reads the user level and this manager's balance checks during
			// ValidatePrice and Execute.
			request.UserLevel = _levelProvider;
			request.Balance = this;
			
			if (request.ValidatePrice(false)) {
				request.Execute();
				return true;
			}
			return false;
		}
		
		public void UpdateBalance(IBalanceChange change) {
			_balance.ApplyBalanceChange(change);
		}

		private void RefreshPaymentPrototypes () {
			_buyOptionsToLoad = 1;
		}

		private void OnUserReceived(UserDataReceivedMessage msg)
		{
			// A fresh Balance is created per message, so currencies missing from the new data do
			// not keep their old values.
			_balance = new Balance(_bus);
			var change = new BalanceChange();

			foreach (var key in msg.UserData.Balance.Keys)
			{
				// Keys carry a "balance_" prefix, e.g. "balance_premium" becomes "premium" before
				// conversion to Currency.
				var deName = key.Replace("balance_", string.Empty);
				change.UpdateBalanceChange(EnumConverter<Currency>.Convert(deName, true), msg.UserData.Balance[key]);
			}

			_balance.ApplyBalanceChange(change);

			_balanceLoaded = true;
		}
		
		public int GetMaxPossibleBuyAmount(IBasePrice price) {
			if (price.Type == PriceType.Composite) {
				VOCompositePrice compositePrice = (VOCompositePrice) price;
				int max = int.MaxValue;
				// The smallest sub-price limit wins: if one part allows 4 buys and another allows
				// 2, the result is 2. An empty composite gives int.MaxValue.
				foreach (IBasePrice subprice in compositePrice.Prices) {
					int amt = _validators[subprice.Type].GetMaxPossibleBuyAmount(subprice);
					max = Math.Min(amt, max);
				}
				return max;
			}
			return _validators[price.Type].GetMaxPossibleBuyAmount(price);
		}

		public PaymentFailure HasSufficientBalance(IBasePrice price, uint amount) {
			if (price is PriceAmount) {
				var priceAmount = (PriceAmount) price;
				// Unwraps the count: Count 3 bought twice is checked as 6 units of the inner
				// price.
				return HasSufficientBalance(priceAmount.Price, priceAmount.Count * amount);
			}
			if (price.Type == PriceType.Composite) {
				VOCompositePrice compositePrice = (VOCompositePrice) price;
				PaymentFailure result = PaymentFailure.None;
				foreach (IBasePrice subprice in compositePrice.Prices) {
					if (subprice is PriceAmount) {
						var subPriceAmount = (PriceAmount) subprice;
						result = _validators[subprice.Type].HasSufficientBalance(subPriceAmount.Price, subPriceAmount.Count * amount);
					} else {
						result = _validators[subprice.Type].HasSufficientBalance(subprice, amount);
					}
					// Stops at the first failing sub-price, so that failure is what the caller
					// sees; an empty composite yields None.
					if (result != PaymentFailure.None) {
						break;
					}
				}
				return result;
			}

			return _validators[price.Type].HasSufficientBalance(price, amount);
		}

		public object PayPrice(IBasePrice price, uint amount) {
			if (price.Type == PriceType.Composite) {
				VOCompositePrice compositePrice = (VOCompositePrice) price;
				List<object> result = new List<object>();
				// Pays every sub-price in order and returns the list of each validator's result.
				foreach (IBasePrice subprice in compositePrice.Prices) {
					if (subprice is PriceAmount) {
						var subPriceAmount = (PriceAmount) subprice;
						result.Add(_validators[subprice.Type].Pay(subPriceAmount.Price, subPriceAmount.Count * amount));
					} else {
						result.Add(_validators[subprice.Type].Pay(subprice, amount));
					}
				}
				return result;
			}
			
			return _validators[price.Type].Pay(price, amount);
		}

		public object Pay(IBasePrice price, uint amount) {
			VOPrice voprice = (VOPrice)price;

			// E.g. Amount 50 bought 3 times gives 150, which is applied to the balance as -150 and
			// returned.
			int change = (int)(voprice.Amount * amount);

            BalanceChange balChange = new BalanceChange();

            balChange.UpdateBalanceChange(voprice.Currency, -change);

            UpdateBalance(balChange);
			
			if (voprice.Currency == Currency.Premium) {
				// Only premium spending adds to this statistic, by the amount spent.
				_statistics.IncrementStat("cashback_premium_count", change);
			}

			return change;
		}

		public ShowPopupMessage ShowInsufficientAlert(IBasePrice price, uint amount, PaymentFailure failure) {
			if (price.Type == PriceType.Composite) {
				VOCompositePrice compositePrice = (VOCompositePrice) price;
				PaymentFailure result = PaymentFailure.None;
				// Re-checks each sub-price and shows the alert for the first one that fails, using
				// its own validator and unwrapped amount.
				foreach (IBasePrice subprice in compositePrice.Prices) {
					IBasePrice checkedPrice = subprice;
					uint checkedAmount = amount;
					if (subprice is PriceAmount) {
						var subPriceAmount = (PriceAmount) subprice;
						checkedPrice = subPriceAmount.Price;
						checkedAmount = subPriceAmount.Count * amount;
					}
					result = _validators[subprice.Type].HasSufficientBalance(checkedPrice, checkedAmount);
					if (result != PaymentFailure.None) {
						return _validators[subprice.Type].ShowInsufficientAlert(checkedPrice, checkedAmount, result);
					}
				}
			}

			// Also reached for a composite price when no sub-price fails.
			return _validators[price.Type].ShowInsufficientAlert(price, amount, failure);
		}

		public void RegisterValidator(IPriceValidator validator, PriceType type) {
			if (_validators.ContainsKey(type)) {
				throw new Exception("Tried to register second price validator for price type: " + type);
			}

			_validators.Add(type, validator);
		}

		public void DeregisterValidator(IPriceValidator validator, PriceType type) {
			// Removes whatever is registered for the type; the validator argument is not compared.
			if (_validators.ContainsKey(type)) _validators.Remove(type);
		}
		
		int IPriceValidator.GetMaxPossibleBuyAmount(IBasePrice price) {
			VOPrice voprice = (VOPrice) price;
			// Floor of balance over unit price; e.g. a balance of 130 at 50 each allows 2.
			uint balance = _balance.GetBalance(voprice.Currency);
			
			return Mathf.FloorToInt(balance / voprice.Amount);
		}

		PaymentFailure IPriceValidator.HasSufficientBalance(IBasePrice price, uint amount) {
			VOPrice voprice = (VOPrice) price;
			if (_balance.IsSufficient(voprice, amount)) {
				return PaymentFailure.None;
			}

			// Maps the currency to its failure: Premium to Balance, Event to BalanceEvent,
			// anything else to BalanceDust.
			return
				voprice.Currency == Currency.Premium ? PaymentFailure.Balance
				: voprice.Currency == Currency.Event ? PaymentFailure.BalanceEvent
				: PaymentFailure.BalanceDust;
		}

		ShowPopupMessage IPriceValidator.ShowInsufficientAlert(IBasePrice price, uint amount, PaymentFailure failure) {
			VOPrice voprice = (VOPrice) price;
			IPrice iprice = voprice;
			string btnName = "alert_button_premium_shop";
			// Keys come from the lowercased currency name, e.g. Premium gives
			// "purchase_error_balance_premium_title".
			string title = Loca.Get("purchase_error_balance_" + voprice.Currency.ToString().ToLower() + "_title");
			string description = Loca.Get("purchase_error_balance_" + voprice.Currency.ToString().ToLower() + "_text");

			var buttonFunc = (NotificationButton.NotificationDelegate)OnGoToPremiumShop;

			// The default button opens the premium shop; a premium shortfall while the user still
			// holds some premium sends them to the bank instead.
			if (failure == PaymentFailure.Balance && _balance.GetBalance(Currency.Premium) > 0)
			{
				buttonFunc = (NotificationButton.NotificationDelegate)OnGotoBank;
				btnName = "alert_button_bank";
			}
			
			else if (failure == PaymentFailure.BalanceEvent && voprice.Currency == Currency.Event) {
				buttonFunc = (@not) =>
				{
					// Resolved only when the button is pressed; First throws if no current event
					// has an ICurrencyCollectionEvent template.
					var eventTemplate = ServiceLocator.Instance.GetService<IEventManager>().CurrentEvents.First(e => e.Template is ICurrencyCollectionEvent).Template;
					_bus.Publish(new Navigate(this, typeof(EventShopWindow), NavigateAction.Show, WindowMode.ShowOverlay | WindowMode.ShowBalance,
						new Quatatia.Modules.Events.Scripts.EventShopWindowAction(eventTemplate)));
				};
				btnName = "goto_event_shop";
			}

			else if (voprice.Currency == Currency.Dust) {
				btnName = "alert_button_ok";
				// Dust alerts get a plain OK button with no action.
				buttonFunc = null;
			}

			// The popup lists the missing price as a PriceAmount of the unit price times the
			// requested amount.
			ShowPopupMessage msg = new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton(Loca.Get(btnName),
                            buttonFunc, NotificationButtonType.Standard) }, new StandardNotificationData
                            {
                                Title = title,
                                Content = description,
                                Icon = voprice.GetIconName(),
                                Prices = new IBasePrice[] { new PriceAmount(iprice, amount) }
                            }));
				
			return msg;
		}

		private void OnGotoBank(INotification not)
		{
            _bus.Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Show, WindowMode.ShowBalance));
		}
        
		private void OnGoToPremiumShop(INotification not)
		{
            _bus.Publish(new Navigate(this, typeof(PremiumShopWindow), NavigateAction.Show, WindowMode.ShowOverlay | WindowMode.ShowBalance));
		}

		public ITemplateRequest GetRequest()
		{
			// The response is handled by OnGetBuyOptionsResponse.
			return new TemplateRequest<List<VOBuyOption>>(OnGetBuyOptionsResponse, "Payment", "getBuyOptions");
		}

		private void OnGetBuyOptionsResponse(List<VOBuyOption> result, bool loadedFromCache)
		{
			if (_buyOptions == null)
			{
				_buyOptions = new Dictionary<string, VOBuyOption>();
			}
			foreach (var buyOption in result) {
				// A repeated Id overwrites the earlier entry, while the loaded counter still
				// counts every entry.
				_buyOptions[buyOption.Id] = buyOption;
				_buyOptionsLoaded++;
			}
		}
	}
}
