/*
 * Shows one price as an icon and a formatted amount. The amount takes InvalidColor when the player
 * cannot afford a price of the Buy type. Assigning Price refreshes the whole view, and assigning
 * null hides the game object. BalanceChanged messages recheck affordability and the text for the
 * current price.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class PriceDisplayConfig : ViewModelBehavior
    {
        public Image Icon;
        public Text PriceLabel;

        public PriceBuyType Type;
        public Color InvalidColor = Color.red;
        /// <summary>
        /// Cyan marks that the label's own colour has not been captured yet. The first non-null
        /// Price copies PriceLabel.color with alpha forced to 1, so later resets restore it fully
        /// opaque.
        /// </summary>
        private Color _originalColor = Color.cyan;

        public bool CheckForSufficentBalance = true;

        private IBalanceProvider _balance;


        private IBasePrice _price;
        public IBasePrice Price
        {
            get
            {
                return _price;
            }
            set
            {
                _price = value;

                // Fetched here as well as in registerServices, so a price assigned before that
                // method runs still has a balance provider.
                if (_balance == null)
                    _balance = ServiceLocator.Instance.GetService<IBalanceProvider>();

                if (_price != null)
                {
                    gameObject.SetActive(true);

                    Icon.sprite = _price.GetIcon();

                    if (_originalColor == Color.cyan)
                    {
                        _originalColor = PriceLabel.color;
                        _originalColor.a = 1;
                    }

                    if (CheckForSufficentBalance)
                    {

                        // Checks whether one unit can be afforded; PaymentFailure.NONE means the
                        // balance is enough.
                        var reason = _balance.HasSufficientBalance(_price, 1);

                        if (Type == PriceBuyType.Buy && reason != PaymentFailure.NONE)
                        {
                            PriceLabel.color = InvalidColor;
                        }
                        else
                        {
                            PriceLabel.color = _originalColor;
                        }
                    }
                    else
                    {
                        PriceLabel.color = _originalColor;
                    }

                    PriceLabel.text = string.Empty + StringUtils.FormatNumber(_price.Amount);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        protected override void Init()
        {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<BalanceChanged>(OnBalanceChanged));
        }

        private void OnBalanceChanged(BalanceChanged msg)
        {
            if (_price != null)
            {


                var reason = _balance.HasSufficientBalance(_price, 1);

                // Same rule as the setter: the label turns InvalidColor only when
                // CheckForSufficentBalance is on, the price is of the Buy type and a failure
                // reason is returned.
                if (CheckForSufficentBalance && Type == PriceBuyType.Buy && reason != PaymentFailure.NONE)
                {
                    PriceLabel.color = InvalidColor;
                }
                else
                {
                    PriceLabel.color = _originalColor;
                }

                PriceLabel.text = StringUtils.FormatNumber(_price.Amount) + string.Empty;
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _balance = _serviceLocator.GetService<IBalanceProvider>();
        }
    }
}
