/*
 * The bank window, where the player trades diamonds (premium currency) for gold (default currency)
 * or opens the premium shop. The amount pager's limit comes from the current balance and is
 * rebuilt on every BalanceChanged message. Changes to the diamond field recompute the gold preview
 * with the "default_to_premium_factor" constant and switch the exchange button on or off. A
 * confirmed exchange sends an ExchangeDiamondsRequest through the payment manager and closes the
 * window.
 */
using GalsaNia.Scripts.Components;
using GalsaNia.Quatatia.Modules.Bank.Payment;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Windows
{
    public class BankWindow : BaseWindow
    {
        public AmountPager AmountPager;
        public Text GoldValue;
        public Text DiamondValue;
        public Button ExchangeButton;
        public HintViewModel Hint;

        private IBalanceProvider _balance;
        private IGameConstants _gameConstants;
        private IPaymentManager _paymentManager;
        public override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void registerServices()
        {
            base.registerServices();
        }

        protected override void Init()
        {
            base.Init();

            _balance = _serviceLocator.GetService<IBalanceProvider>();
            _gameConstants = _serviceLocator.GetService<IGameConstants>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();

            // Keeps the pager limit in step with the balance. The subscription is registered for
            // cleanup along with the window's other subscriptions.
            AddSubscribtionForCleanup(_bus.Subscribe<BalanceChanged>(e => RefreshAmountPager()));
            this.RefreshAmountPager();
        }

        private void RefreshAmountPager()
        {
            // Sets the pager's limit from GetMaxPossibleBuyAmount for a price of one premium unit.
            AmountPager.Init(0, _balance.GetMaxPossibleBuyAmount(new VOPrice(1, Currency.Premium)), 0);
            // Each refresh disables the button again. It only comes back on when
            // OnDiamondValueChanged sees a positive value.
            ExchangeButton.interactable = false;
        }

        protected override void LateInit()
        {
            base.LateInit();
            // Sets the hint in LateInit, after Init has finished.
            Hint.Config = new HintConfig("hint_bank", Loca.Get("hint_bank_window"), null, false, HintPriority.Normal);
            Hint.Refresh();
        }

        public void OnDiamondShopButtonClicked()
        {
            _serviceLocator.GetService<IPremiumPaymentManager>().OpenPaymentWindow();
        }

        public void OnDiamondValueChanged()
        {
            // Shows gold as diamonds × factor. For example, 3 diamonds with a factor of 10 show
            // 30.
            GoldValue.text = ((int.Parse(DiamondValue.text)) * _gameConstants.GetNumber("default_to_premium_factor")).ToString();
            if (int.Parse(DiamondValue.text) > 0)
            {
                ExchangeButton.interactable = true;
            }
            else
            {
                ExchangeButton.interactable = false;
            }
        }

        public void OnExchangeButtonClicked()
        {
            uint diamoundAmount = uint.Parse(DiamondValue.text);
            // Computed the same way as the credit in ExchangeDiamondsRequest, but truncated to
            // uint. It is only used for the confirmation text.
            uint defaultAmount = (uint)(diamoundAmount * _gameConstants.GetNumber("default_to_premium_factor"));
            if (diamoundAmount > 0)
            {
                // Sends the diamond count as a premium-currency price.
                ExchangeDiamondsRequest cmd = new ExchangeDiamondsRequest(new VOPrice(diamoundAmount, Currency.Premium));
                cmd.ShowConfirmationPopup(Loca.Get("exchange_diamonds_title"), Loca.Get("exchange_diamonds_content", "premiumAmount", diamoundAmount.ToString(), "defaultAmount", defaultAmount.ToString()),
                    delegate (INotification notification)
                    {
                        // The request runs only when the player confirms the popup. The window
                        // closes right after it is handed to the payment manager.
                        _paymentManager.ExecuteRequest(cmd);
                        OnCloseClicked();
                    },
                    "icon_currency_default", null, "alert_button_yes");
            }
        }
    }
}
