/*
 * Base class for client payment commands that charge a price. A request holds a selected price, a
 * quantity and optional price options. ValidateExecution checks level and balance locally and,
 * only on success, signals that execution may proceed; ExecuteCommand then deducts the price and
 * AddTransferData sends what was paid. When the server answers, ActionDone parses a
 * PaymentResponse and routes it either to success handling and a PaymentSuccessMessage or to an
 * error popup, and subclasses get OnPurchasePerformed in both cases. Failures of any kind become a
 * popup published on the message bus.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Service;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Payment.Requests
{
    public abstract class BasePaymentRequest<TRequest> : AbstractCommand, IPaymentRequest where TRequest : IPaymentRequest
    {
        protected IBasePrice _selectedPrice;
        protected bool _confirmPremiumCurrencyOnly;
        /// <summary>
        /// Quantity multiplied into every balance check, payment and listed price; defaults to 1.
        /// </summary>
        protected uint _amount;
        protected IEnumerable<IBasePrice> _priceOptions;
        
        public PaymentResponse Response { get; private set; }

        public BasePaymentRequest(IBasePrice price, uint amount = 1)
        {
            SelectPrice(price);
            _amount = amount;
        }

        public BasePaymentRequest(IEnumerable<IBasePrice> prices, uint amount = 1)
        {
            _priceOptions = prices;
            _amount = amount;
            // Selects the first option, so an empty sequence makes First throw
            // InvalidOperationException.
            SelectPrice(_priceOptions.First());
        }

        #region Public properties

        public IUserLevelProvider UserLevel { get; set; }
        public IBalanceProvider Balance { get; set; }
        #endregion

        // Protected methods //

        protected void SelectPrice(IBasePrice price)
        {
            _selectedPrice = price;
        }

        /// <summary>
        /// Set by ExecuteCommand from Balance.PayPrice and sent as "price_payed", so
        /// AddTransferData must run after ExecuteCommand.
        /// </summary>
        object _pricePayed;

        protected override void ValidateExecution()
        {
            ValidatePrice(true);
        }

        /// <summary>
        /// Shared by command validation and confirmation popups. A failure always shows its popup
        /// through OnFail, while handleSuccess decides whether ExecutionValidated is signalled, so
        /// a popup check does not start the command.
        /// </summary>
        public bool ValidatePrice(bool handleSuccess = false)
        {
            PaymentFailure failure = ValidatePriceOnClient();
            if (failure == PaymentFailure.None)
            {
                if (handleSuccess)
                    OnValidatePriceSuccess();

                return true;
            }
            OnFail(failure);
            return false;
        }

        protected PaymentFailure ValidatePriceOnClient()
        {
            if (_selectedPrice == null)
            {
                return PaymentFailure.NoPriceSelected;
            }
               
            // If either provider is missing, both are replaced with the service locator's
            // instances, overwriting one that was already set.
            if(UserLevel == null || Balance == null)
            {
                UserLevel = ServiceLocator.Instance.GetService<IUserLevelProvider>();
                Balance = ServiceLocator.Instance.GetService<IBalanceProvider>();
            }

            // For example, a player at level 4 facing a price with MinLevel 5 fails here before
            // any balance check.
            if (UserLevel.Level.Level < _selectedPrice.MinLevel)
            {
                return PaymentFailure.Level;
            }

            // The balance provider decides which failure, if any, applies to the price times
            // _amount.
            return (Balance.HasSufficientBalance(_selectedPrice, _amount));
        }

        protected virtual void OnValidatePriceSuccess()
        {
            ExecutionValidated();
        }

        protected override void ExecuteCommand()
        {
            _pricePayed = Balance.PayPrice(_selectedPrice, _amount);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("price_payed", _pricePayed);
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
            PaymentResponse response = new PaymentResponse();
            // The result data is serialized as compact JSON and copied into a fresh response.
            Core.WebServices.RemoteServices.Converter.PopulateObject(response, result.data.ToString(Newtonsoft.Json.Formatting.None), false);
            OnPerformPurchaseResult(response);
        }

        protected void OnPerformPurchaseResult(PaymentResponse response)
        {
            Response = response;
            // Back-links the response so its receivers can reach this request.
            response.Request = this;

            if (response.Result == PaymentResultIdent.Success)
            {
                // OnPurchasePerformed runs inside OnPerformPurchaseSuccess, before the success
                // message is published.
                OnPerformPurchaseSuccess(response);
                _messageBus.Publish(new PaymentSuccessMessage(this, this));
            }
            else
            {
                // The server's error reason picks the popup; the exception text replaces the title
                // only for connection or unlisted failures.
                ShowFailMessage(response.ErrorReason, response.Exception);
                OnPurchasePerformed();
            }
        }

        /// <summary>
        /// Any web error is reported as a connection failure, without the error's text.
        /// </summary>
        protected void OnPerformPurchaseFault(Core.WebServices.WebError error)
        {
            OnFail(PaymentFailure.Connection);
            OnPurchasePerformed();
        }

        protected void OnPerformPurchaseSuccess(PaymentResponse response)
        {
            OnPurchasePerformed();
        }

        protected virtual void OnPurchasePerformed()
        {
        }

        // Private methods //

        protected void OnFail(PaymentFailure paymentFailure)
        {
            ShowFailMessage(paymentFailure, null);
        }

        public void ShowFailMessage(PaymentFailure paymentFailure, string detail)
        {
            // Defaults used by every case that does not supply its own title or popup.
            var title = Loca.Get("purchase_fail_unknown");
            var content = Loca.Get("general_error");
            ShowPopupMessage showPopupMessage = null;
            switch (paymentFailure)
            {
                case PaymentFailure.Connection:
                    if(detail != null && detail.Length > 0)
                    {
                        title = detail;
                    }
                    break;
                case PaymentFailure.Balance:
                case PaymentFailure.BalancePremium:
                case PaymentFailure.BalanceEvent:
                    // Balance failures ask the balance provider for a tailored insufficient-funds
                    // popup; if it returns null, the generic error below is shown instead.
                    showPopupMessage = Balance.ShowInsufficientAlert(_selectedPrice, _amount, paymentFailure);
                    break;
                case PaymentFailure.Level:
                    title = Loca.Get("purchase_fail_level");
                    break;
                default:
                    if (detail != null && detail.Length > 0)
                    {
                        title = detail;
                    }
                    break;
            }
            if (showPopupMessage != null)
            {
                _messageBus.Publish(showPopupMessage);
            }
            else
            {
                _messageBus.Publish((ShowPopupMessage)new ShowErrorMessage(this, title, content));
            }
        }

        void OnGotoBank(INotification not)
        {
            _messageBus.Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Show, WindowMode.ShowBalance));
        }

        protected IEnumerable<IBasePrice> GetPrices()
        {
            // A composite price is split into its parts, each scaled by _amount; for example,
            // parts of 100 default and 5 premium with amount 3 list 300 and 15.
            if(_selectedPrice.Type == PriceType.Composite)
            {
                List<IBasePrice> prices = new List<IBasePrice>();
                foreach (IBasePrice price in ((VOCompositePrice)_selectedPrice).Prices)
                {
                    prices.Add(new PriceAmount(price, _amount));
                }

                return prices;
            }

            return new[] { new PriceAmount(_selectedPrice, _amount) };
        }

        public void ShowConfirmationPopup(string title, string content, NotificationButton.NotificationDelegate OnConfirmed, string icon = null, NotificationButton.NotificationDelegate OnClose = null, string buttonImage = "alert_button_yes")
        {
            // A validation failure shows its own popup and suppresses the confirmation; success
            // does not start the command.
            if (!ValidatePrice())
                return;
            NotificationConfig notificationConfig = NotificationConfigBuilder.CreatePopupNotificationConfig(title, content, OnConfirmed, GetPrices(), icon, OnClose, buttonImage);
            _messageBus.Publish(new ShowPopupMessage(this, notificationConfig));
        }
    }
}
