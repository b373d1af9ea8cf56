/*
 * Overlay that presents an upgrade template before it is started: a title with the duration, the
 * description, the icon, a list of the product materials it costs and one non-product price.
 * ProcessData stores the template and module, builds the material list provider once and reuses it
 * on later calls, fills in the texts and splits the price. It enables the buy button only when the
 * balance service reports no payment failure. StartUpgrade only closes the overlay.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Items;
using System.Collections.Generic;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
    public class StartUpgradeNotification : AbstractNotification<StartUpgradeNotificationData>
    {
        public Text Title;
        public Text Description;
        public Image Icon;
        public PriceDisplayConfig BuyPrice;
        public Button BuyButton;

        private VOUpgradeTemplate _upgrade;
        private UpgradeModule _module;
        public ListConfig ListConfig;
        private ListProvider<ProductUserCount, ProductQuantity> _pageContentProvider;

        protected override void ProcessData(StartUpgradeNotificationData data)
        {
            _upgrade = data.Upgrade;
            _module = data.UpgradeModule;

            // The provider is created on first use and kept, so later ProcessData calls only
            // replace its data.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new ListProvider<ProductUserCount, ProductQuantity>(ListConfig)
                {
                    UpdateDelegate = UpdateProductQuantity,
                };
            }
            Title.text = _upgrade.Translation + " - " + DateUtils.timeSpanString(_upgrade.UpgradeDuration);
            Description.text = _upgrade.DescriptionTranslation;
            Icon.sprite = IconUtils.GetIcon(_upgrade.Icon);

            RefreshPriceDisplays();

            // Affordability is checked against the whole price, materials included; any result
            // other than None disables buying.
            PaymentFailure canBuy = ServiceLocator.Instance.GetService<IBalanceProvider>().HasSufficientBalance(_upgrade.Price);
            BuyButton.interactable = canBuy == PaymentFailure.None;
        }

        private void RefreshPriceDisplays()
        {
            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();

            // Cleared first, so a template with no non-product part shows no price left over from
            // an earlier template.
            BuyPrice.Price = null;
           
            List<ProductUserCount> materialCounts = new List<ProductUserCount>();
            // Precondition: the template's price must be a VOCompositePrice.
            VOCompositePrice price = (VOCompositePrice) _upgrade.Price;
            foreach (IBasePrice subPrice in price.Prices)
            {
                // Product parts become list rows and any other part goes to BuyPrice, so if there
                // are several non-product parts the last one is shown.
                if (subPrice is ProductPrice)
                {
                    ProductPrice productPrice = (ProductPrice) subPrice;
                    materialCounts.Add(new ProductUserCount()
                    {
                        Count = (int) subPrice.Amount,
                        Product = productManager.GetTemplate(productPrice.ProductId),
                        UserCount = 99
                    });
                }
                else
                {
                    BuyPrice.Price = subPrice;
                }
            }
            _pageContentProvider.UpdateData(materialCounts);
        }

        private void UpdateProductQuantity(ProductQuantity vm, ProductUserCount data)
        {
            // Rows hide the player's own count and turn on highlighting of the required count.
            vm.ShowUserCount = false;
            vm.HighlightValidCount = true;
            vm.ProductCount = data;
        }

        public void StartUpgrade()
        {
            Close();
        }
    }
}
