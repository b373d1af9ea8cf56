/*
 * The booster shop window. Init builds the list provider once, subscribes to booster amount
 * changes and fills the list. Each refresh passes every template that has a base price to the
 * provider, and UpdateBooster hands each template to its BoosterViewModel. The child views send
 * buy and open clicks up here. Buying shows a confirmation popup, runs the payment request and
 * opens the bought booster on success. Opening goes straight to the booster manager. Any
 * BoosterAmountChangedMessage re-renders the list so buy and open buttons follow the new counts.
 */
using System;
using System.Linq;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterWindow : BaseWindow
    {
        public ListConfig BoosterList;

        public HintViewModel Hint;

        ListProvider<IBoosterTemplate, BoosterViewModel> _boosterListProvider;
        IBoosterManager _boosterManager;
        IPaymentManager _paymentManager;
        IUserLevelProvider _userLevelProvider;

        protected override void registerServices()
        {
            base.registerServices();

            this._boosterManager = _serviceLocator.GetService<IBoosterManager>();
            this._paymentManager = _serviceLocator.GetService<IPaymentManager>();
            this._userLevelProvider = _serviceLocator.GetService<IUserLevelProvider>();
        }

        protected override void Init()
        {
            base.Init();

            // The provider is created only on the first Init, so later Init calls reuse the same
            // list and its pooled views.
            if (_boosterListProvider == null)
            {
                _boosterListProvider = new ListProvider<IBoosterTemplate, BoosterViewModel>(BoosterList)
                {
                    UpdateDelegate = UpdateBooster
                };
            }

            // Registered for cleanup so the subscription is removed when the window is torn down.
            AddSubscribtionForCleanup(this._bus.Subscribe<BoosterAmountChangedMessage>(this.OnBoosterChanged));
            
            this.Refresh();
        }

        protected override void LateInit()
        {
            base.LateInit();

            this.Hint.Config = new HintConfig("booster_window", Loca.Get("booster_window_hint"));
            this.Hint.Refresh();
        }

        void Refresh()
        {
            // Templates without a base price are left out of the shop list.
            this._boosterListProvider.UpdateData(this._boosterManager.Templates.Where(t => t.BasePrice != null));
        }

        public void OnBuyBooster(IBoosterTemplate booster)
        {
            // The price is fixed at the user's level when the buy click happens.
            var request = new BuyBoosterRequest(_boosterManager, booster, booster.GetPrice(_userLevelProvider.Level.Level));
            request.ShowConfirmationPopup(
                Loca.Get("popup_buy_booster_title"),
                Loca.Get("popup_buy_booster_text"),
                not =>
                {
                    // The booster opens only if the payment request succeeds. A failed payment
                    // leaves the user on the shop list.
                    if (_paymentManager.ExecuteRequest(request))
                    {
                        this.OnOpenBooster(booster);
                    }
                },
                booster.IconSmall,
                null);
        }

        public void OnOpenBooster(IBoosterTemplate booster)
        {
            this._boosterManager.OpenBooster(booster.Id);
        }

        void UpdateBooster(BoosterViewModel comp, IBoosterTemplate data)
        {
            comp.SetData(data);
        }

        void OnBoosterChanged(BoosterAmountChangedMessage obj)
        {
            this.Refresh();
        }
    }
}
