/*
 * A popup that asks how many of one product to discard. ProcessData shows the title, text, product
 * and owned count and sets up the amount pager from the owned count, and OnConfirm passes the
 * notification to the OnConfirmed callback, which can read Amount, before it closes.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Scripts.Components;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class DiscardProductNotification : AbstractNotification<DiscardProductNotificationData>
    {
        public Text Title;
        public Text Content;
        public AmountPager AmountPager;
        public ProductQuantity Product;

        private DiscardProductNotificationData _discardData;
        
        /// <summary>
        /// The callback reads the chosen amount through this property.
        /// </summary>
        public int Amount
        {
            get { return AmountPager.CurrentAmount; }
        }

        protected override void ProcessData(DiscardProductNotificationData data)
        {
            _discardData = data;
            Title.text = data.Title;
            Content.text = data.Content;

            Product.ProductCount = new ProductUserCount()
            {
                Product = data.Product.ProductTemplate,
                Count = data.Product.Count
            };
            AmountPager.Init(1, data.Product.Count, 1);
        }

        public void OnConfirm()
        {
            // With no callback, confirming only closes the popup.
            if(_discardData.OnConfirmed != null)
            {
                _discardData.OnConfirmed(this);
            }
            // Close comes after the callback, so the callback can still read Amount.
            Close();
        }
    }
}
