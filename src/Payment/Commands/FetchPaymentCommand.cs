/*
 * Handles a fetched premium purchase. It credits the purchased premium, shows a success popup,
 * removes the bought package from the premium payment manager and runs every reward action
 * attached to the payment. Each reward's parameters are collected while it runs and are sent with
 * the payment id as transfer data, so that list is only filled once ExecuteCommand has run.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment.Notifications;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Payment.Commands
{
    public class FetchPaymentCommand : AbstractCommand
    {
        public FetchPaymentCommand(VOUserPayment payment, IPremiumPaymentManager paymentManager, IBalanceProvider balanceProvider)
        {
            _payment = payment;
            _balanceProvider = balanceProvider;
            _paymentManager = paymentManager;
            _actionParams = new List<Dictionary<string, object>>();
        }

        private VOUserPayment _payment;
        private IPremiumPaymentManager _paymentManager;

        private IBalanceProvider _balanceProvider;
        private List<Dictionary<string, object>> _actionParams; 

        protected override void ExecuteCommand()
        {
            // Only premium is credited here, because the first constructor argument sets the
            // default currency delta to 0.
            _balanceProvider.UpdateBalance(new BalanceChange(0, _payment.Amount));
            
            var paymentData = new PaymentSuccessfulNotificationData();
            paymentData.PaymentData = _payment;
            paymentData.Title = Loca.Get("popup_payment_successful_title");
            paymentData.Content = Loca.Get("popup_payment_successful_content");

            // The popup has a single OK button and carries the payment itself along with the
            // localized title and text.
            var confirmConfig = new NotificationConfig(
                typeof(PaymentSuccessfulNotification),
                new NotificationButton[]
                {
                    new NotificationButton(GalsaNia.Quatatia.Services.Loca.Get("alert_button_ok"))
                }
                , paymentData
            );

            _messageBus.Publish(new ShowPopupMessage(this,confirmConfig));
            ServiceLocator.Instance.GetService<IPremiumPaymentManager>().RemovePaymentPackage(_payment.PackageId);

            // Every reward action receives the same empty parameter dictionary.
            var actionData = new Dictionary<GlobalActionParam, object>();
            // A payment with null Rewards skips this loop, and an empty list runs nothing.
            if(_payment.Rewards != null)
            foreach(var action in _payment.Rewards)
            {
                action.Execute(actionData);
                // Parameters are recorded in the same order the rewards ran.
                _actionParams.Add(action.GetParams());
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("payment_id", _payment.Id);
            data.Add("action_params", _actionParams);
        }

        public override string CommandName
        {
            get
            {
                return "fetchPayedPremium";
            }
        }
    }
}
