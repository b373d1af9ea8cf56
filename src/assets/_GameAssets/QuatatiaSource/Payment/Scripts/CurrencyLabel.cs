/*
 * Unity label that shows up to two prices, each as a formatted amount plus a currency icon.
 * Setting Price or SecondPrice writes the number, then turns on the default icon for the default
 * currency or the premium icon for any other currency. The two halves use separate text and icon
 * fields and do not affect each other.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine.UI;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment.Premium;

namespace GalsaNia.Quatatia.Payment.Scripts
{
    public class CurrencyLabel : MonoBehaviour
    {
        public Text Value;
        public GameObject IconDefault;
        public GameObject IconPremium;

        public LayoutGroup Layout;

        public Text SecondValue;
        public GameObject SecondIconDefault;
        public GameObject SecondIconPremium;

        /// <summary>
        /// Write-only; Value must be assigned and the price must be non-null. Either icon may be
        /// left unassigned and is then skipped.
        /// </summary>
        public IPrice Price
        {
            set
            {
                Value.text = StringUtils.FormatNumber(value.Amount);

                if (value.Currency == Currency.Default)
                {
                    if (IconDefault != null)
                    {
                        IconDefault.SetActive(true);
                    }

                    if (IconPremium != null)
                    {
                        IconPremium.SetActive(false);
                    }
                }
                else
                {
                    // Any currency other than Default, not just Premium, shows the premium icon.
                    if (IconDefault != null)
                    {
                        IconDefault.SetActive(false);
                    }

                    if (IconPremium != null)
                    {
                        IconPremium.SetActive(true);
                    }
                }
            }
        }

        public IPrice SecondPrice
        {
            set
            {
                // SecondValue must be assigned whenever SecondPrice is set, even if the label is
                // mostly used for a single price.
                SecondValue.text = StringUtils.FormatNumber(value.Amount);

                if (value.Currency == Currency.Default)
                {
                    if (SecondIconDefault != null)
                    {
                        SecondIconDefault.SetActive(true);
                    }

                    if (SecondIconPremium != null)
                    {
                        SecondIconPremium.SetActive(false);
                    }
                }
                else
                {
                    if (SecondIconDefault != null)
                    {
                        SecondIconDefault.SetActive(false);
                    }

                    if (SecondIconPremium != null)
                    {
                        SecondIconPremium.SetActive(true);
                    }
                }

            }
        }
    }
}
