/*
 * Shows a popup after a successful payment. ProcessData copies the title and text from
 * PaymentSuccessfulNotificationData into the UI, then fills a paged list with one visual entry per
 * granted item. The premium currency amount, if any, comes first as a GrantBalanceAction, followed
 * by the payment's reward actions.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Payment.Notifications
{
    public class PaymentSuccessfulNotification : AbstractNotification<PaymentSuccessfulNotificationData>
    {
        public Text Title;

        public Text Text;

        public ListConfig PagedListConfig;

        private ListProvider<IVisualizableAction, ActionViewModel> _pagedListContentProvider;

        public PaymentSuccessfulNotification()
        {
        }

        protected override void ProcessData(PaymentSuccessfulNotificationData data)
        {
            Title.text = data.Title;
            Text.text = data.Content;

            // Built on first use so that repeated ProcessData calls rebind the same list instead
            // of creating a new provider each time.
            if (_pagedListContentProvider == null)
            {
                _pagedListContentProvider = new ListProvider<IVisualizableAction, ActionViewModel>(PagedListConfig)
                {
                    UpdateDelegate = new ListProvider<IVisualizableAction, ActionViewModel>.UpdateViewModel(UpdateAction)
                };
            }

            List<IVisualizableAction> visActions = new List<IVisualizableAction>();

            if (data.PaymentData.Amount > 0)
            {
                visActions.Add(new GrantBalanceAction
                {
                    Currency = Currency.Premium,
                    Amount = data.PaymentData.Amount
                });
            }

            if (data.PaymentData.Rewards != null)
            {
                // Cast throws InvalidCastException if any reward does not implement
                // IVisualizableAction.
                visActions.AddRange(data.PaymentData.Rewards.Cast<IVisualizableAction>());
            }

            _pagedListContentProvider.UpdateData(visActions);
        }

        protected override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Row binding callback: the provider calls it to attach each action to its row view model.
        /// </summary>
        private void UpdateAction(ActionViewModel vm, IVisualizableAction data)
        {
            vm.Action = data;
        }

        private void ResetAction(ActionViewModel vm)
        {
            vm.Action = null;
        }
    }
}
