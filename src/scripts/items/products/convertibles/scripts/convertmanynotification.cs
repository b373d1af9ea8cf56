/*
 * Popup that lets the player choose how many batches of a convertible product to convert.
 * ProcessData computes the batch limit and sets up the pager, icon, title and text.
 * ProductConverterManager's OK callback then reads GetProduct and GetChosenAmount and passes them
 * to ConvertProductCommand.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Scripts.Components;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles.Scripts
{
    public class ConvertManyNotification : AbstractNotification<ConvertManyNotificationData>
    {
        public Text Title;
        public Text Text;
        public Image Icon;
        public AmountPager AmountPager;
        private ConvertManyNotificationData _myData;

        protected override void ProcessData(ConvertManyNotificationData data)
        {
            _myData = data;
            var convertibleExtension = data.Product.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();
            // Example: Count 11 with RequiredAmount 5 gives 2, and the pager is initialized with
            // 1, 2, 2.
            int maxConversions = Mathf.FloorToInt(data.Product.Count / convertibleExtension.RequiredAmount);
            AmountPager.Init(1, maxConversions, maxConversions);
            Icon.sprite = ProductUtils.GetProductImageSprite(data.Product.ProductTemplate);
            Title.text = data.Title;
            Text.text = data.Content;
        }

        public IUserProduct GetProduct
        {
            // _myData is set only in ProcessData, so reading this earlier throws.
            get { return _myData.Product; }
        }

        public int GetChosenAmount
        {
            // The pager's current value becomes the conversion factor in ConvertProductCommand.
            get { return AmountPager.CurrentAmount; }
        }
    }
}
