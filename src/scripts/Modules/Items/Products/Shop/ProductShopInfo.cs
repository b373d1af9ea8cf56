/*
 * Shop-side extension that sits on a product template. It holds the parsed buy price, sell price,
 * seller list, level gate, categories and buy-limit settings. Id, Icon, Skin and both translations
 * are read through ProductTemplate on every access, so ProductTemplate must be assigned before any
 * of them is used. GetCurrentBuyLimit looks up the user's warehouse product for this template
 * through the service locator. It combines that product's unlock flag and ExtendedBuyCount with
 * the level-based limit.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.Shop {
    [System.Serializable]
    public class ProductShopInfo : IProductTemplateExtension, IShopItem, IExtensionData {
        /// <summary>
        /// Kept out of serialization, so the "new" marker lives only at runtime and must be set
        /// again after loading.
        /// </summary>
        [System.NonSerialized]
        private bool _isNew;

        public MongoId Id
        {
            get { return ProductTemplate.Id; }
        }
        public ShopItemType Type
        {
            get { return ShopItemType.Product; }
        }
        public IBasePrice Price { get; set; }

        public uint SellPrice
        {
            get; set;
        }

        public UnityEngine.Sprite Icon
        {
            get { return ProductUtils.GetProductImageSprite(ProductTemplate); }
        }

        public List<string> ValidSellers
        {
            get; set;
        }

        public int MinLevel { get; set; }

        public ShopCategory[] Categories { get; set; }

        public float BuyLimitStart { get; set; }
        public float BuyLimitIncrease { get; set; }
        public float BuyLimitIncreaseAmount { get; set; }
        public int BuyLimitMax { get; set; }
        public bool UnlockRequired { get; set; }

        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        public string DescriptionTranslation
        {
            get { return ProductTemplate.DescriptionTranslation; }
        }

        public string Translation
        {
            get { return ProductTemplate.Translation; }
        }

        public IProductTemplate ProductTemplate
        {
            get; set;
        }


        /// <summary>
        /// Explicit IShopItem member that exposes the Categories array as a sequence. It returns
        /// null when Categories was never assigned.
        /// </summary>
        IEnumerable<ShopCategory> IShopItem.Categories
        {
            get { return Categories; }
        }

        public bool IsSelected
        {
            get; set;
        }

        public string Skin
        {
            get
            {
                return ProductTemplate.Skin;
            }
        }

 
        public int GetCurrentBuyLimit(int userLevel)
        {
            var product = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProduct(ProductTemplate.Id, null, false);
            int extendedCount = product == null ? 0 : product.ExtendedBuyCount;

            // Below MinLevel the product is closed (0) unless it exists and was manually unlocked.
            // In that case the limit is the truncated start value plus ExtendedBuyCount, with no
            // growth and no BuyLimitMax cap.
            if(userLevel < MinLevel)
            {
                if(product == null || !product.ManuallyUnlocked)
                {
                    return 0;
                }
                else
                {
                    return (int) BuyLimitStart + extendedCount;
                }
            }
            else
            {
                // Example: start 2, increase 5, amount 1, max 4, MinLevel 3, level 14. (14-3)/5 =
                // 2.2 floors to 2, and 2 + 2*1 = 4, which is capped at 4. ExtendedBuyCount is then
                // added after the cap, so the result can go above BuyLimitMax. An increase of 0 or
                // less disables level growth.
                return Mathf.Min(Mathf.FloorToInt(BuyLimitStart + (BuyLimitIncrease > 0 ? Mathf.FloorToInt((userLevel - MinLevel) / BuyLimitIncrease) : 0) * BuyLimitIncreaseAmount), BuyLimitMax) + extendedCount;
            }
        }
    }
}
