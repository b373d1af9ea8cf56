/*
 * Detail popup for a convertible part. It shows the result product's card, name and description,
 * plus a collection bar of held parts against RequiredAmount, skinned by the part's rarity. It
 * offers two actions: redeem through ProductConverterManager, or mill through the crafting
 * manager. registerServices fetches both managers from the service locator, and ProcessData stores
 * the product. Init and both actions read _product, so they rely on ProcessData having run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Items.Crafting;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles.Scripts
{
    public class ConvertibleDetailNotification : AbstractNotification<ConvertibleDetailNotificationData>
    {
        public ProductCardView CardView;
        public ProgressBar CollectionProgress;
        public Text ProductName;
        public Text ProductDescription;
        public RarityProgressBarDefinition[] RaritySprites;
        public Image ProgressBg;
        public Image ProgressFg;
        public HintViewModel Hint;

        private IProductConverterManager _convertibleManager;
        private ICraftingManager _crafting;
        private IUserProduct _product;

        protected override void registerServices()
        {
            base.registerServices();
            _convertibleManager = _serviceLocator.GetService<IProductConverterManager>();
            _crafting = _serviceLocator.GetService<ICraftingManager>();
        }
        protected override void ProcessData(ConvertibleDetailNotificationData data)
        {
            _product = data.Product;
        }

        protected override void Init()
        {
            base.Init();
            // The card, name and description all come from the result template, not from the part
            // itself.
            var convertibleExtension = _product.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();
            var resultTemplate = convertibleExtension.ResultTemplate;
            CardView.SetData(resultTemplate.GetExtensionData<ProductShopInfo>());
            ProductName.text = resultTemplate.Translation;
            ProductDescription.text = resultTemplate.DescriptionTranslation;
            CollectionProgress.MaxAmount = convertibleExtension.RequiredAmount;
            // Count is not clamped. For example, 12 held parts against a RequiredAmount of 5 set
            // the bar to 12 of 5.
            CollectionProgress.CurrentAmount = _product.Count;
            // The first definition matching the part's rarity is used. If none matches, both
            // progress images keep their current sprites.
            RarityProgressBarDefinition rarityDefinition = RaritySprites.FirstOrDefault(e => e.Rarity == _product.ProductTemplate.Rarity);
            if (rarityDefinition != null)
            {
                ProgressBg.sprite = rarityDefinition.Background;
                ProgressFg.sprite = rarityDefinition.Foreground;
            }
        }

        protected override void LateInit()
        {
            base.LateInit();
            // The hint is configured under the key "convertible_detail" and refreshed once the
            // popup has finished initializing.
            Hint.Config = new HintConfig("convertible_detail", Loca.Get("convertible_detail_hint"));
            Hint.Refresh();
        }
        public void Redeem()
        {
            // The converter manager decides between the convert popups and buying missing parts.
            _convertibleManager.ConvertProduct(_product);
        }
        public void Mill()
        {
            // Mills every held part, passing the full Count with the part's CraftableInfo.
            _crafting.MillCraftable(_product.ProductTemplate.GetExtensionData<CraftableInfo>(), _product.Count);
        }
    }
}
