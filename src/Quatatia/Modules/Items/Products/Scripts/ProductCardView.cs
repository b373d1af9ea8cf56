/*
 * A Unity card that shows a shop product's name, buy-limit counter, image, puzzle icon, background
 * and shadow, and either the owned count or the price. SetData stores the optional override
 * template and forced count, then assigns ProductInfo; its setter immediately calls Refresh, which
 * reads both fields. Refresh hides the card when there is no info. Otherwise it fills each
 * optional serialized widget that is assigned, then decides between count and price in
 * UpdateUserCount, and finally pushes the template to every CardInfos entry. The product manager
 * and level provider are fetched from the ServiceLocator on each access.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductCardView : ViewModelBehavior
    {
        public Text Name;
        public Text Limit;
        public PriceDisplayConfig Price;
        public ProductImage ProductImage;
        public bool DisplayBorder;
        public bool DisplayShadow;
        public BaseProductView[] CardInfos;
        public Text Count;
        public Text PartCount;
        public GameObject CountBase;
        public GameObject PartCountBase;
        public Sprite BorderlessBg;
        public Sprite BorderedBg;
        public Image Background;
        public GameObject Shadow;
        public GameObject PuzzleIcon;
        /// <summary>
        /// _infoTemplate, when set, supplies the displayed name and switches on the puzzle-piece
        /// handling for convertibles. _forceCount above zero replaces the warehouse count.
        /// </summary>
        private ProductShopInfo _productInfo;
        private IProductTemplate _infoTemplate;
        private int _forceCount;

        /// <summary>
        /// These are not cached; every read asks the ServiceLocator again.
        /// </summary>
        private IProductManager _productManager
        {
            get { return ServiceLocator.Instance.GetService<IProductManager>(); }
        }

        private IUserLevelProvider _userLevel
        {
            get { return ServiceLocator.Instance.GetService<IUserLevelProvider>(); }
        }

        /// <summary>
        /// The fields are stored before ProductInfo because that setter triggers Refresh, which
        /// already needs them. With the defaults (null, 0), the name comes from ProductInfo and the
        /// count comes from the warehouse.
        /// </summary>
        public void SetData(ProductShopInfo productInfo, IProductTemplate infoTemplate = null, int forceCount = 0)
        {
            _infoTemplate = infoTemplate;
            _forceCount = forceCount;
            ProductInfo = productInfo;
        }

        public ProductShopInfo ProductInfo
        {
            get { return _productInfo; }
            // Every assignment refreshes the card, even when the value is unchanged.
            private set
            {
                _productInfo = value;
                Refresh();
            }
        }

        protected virtual void Refresh()
        {
            // With no info, the card is hidden and every CardInfos entry is cleared. CardInfos
            // must therefore be a non-null array in both branches.
            if (_productInfo == null)
            {
                gameObject.SetActive(false);
                foreach (var cardInfo in CardInfos)
                {
                    cardInfo.Product = null;
                }
            }
            else
            {
                gameObject.SetActive(true);
                if (Name != null)
                    Name.text = _infoTemplate == null ? ProductInfo.Translation : _infoTemplate.Translation;
                if (Limit != null)
                {
                    // For a convertible override template, the whole limit row (the label's
                    // parent) is hidden.
                    if (_infoTemplate != null &&
                        _infoTemplate.HasExtensionData<ConvertibleProductExtension>())
                    {
                        Limit.transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        var userProduct = _productManager.GetWarehouse().GetProduct(ProductInfo.Id);
                        // A product missing from the warehouse counts as zero purchases.
                        var buyCount = userProduct == null ? 0 : userProduct.BuyCount;

                        // The limit depends on the user's current level. Zero or below hides the
                        // row. For example, a BuyCount of 2 with a limit of 5 shows "2/5".
                        if (ProductInfo.GetCurrentBuyLimit(_userLevel.Level.Level) > 0)
                        {
                            Limit.transform.parent.gameObject.SetActive(true);
                            Limit.text = buyCount+"/"+ProductInfo.GetCurrentBuyLimit(_userLevel.Level.Level);
                        }
                        else
                        {
                            Limit.transform.parent.gameObject.SetActive(false);
                        }
                    }
                }

                if (ProductImage != null)
                {
                    // The image, puzzle icon and CardInfos always use ProductInfo.ProductTemplate,
                    // not the override template.
                    ProductImage.Product = ProductInfo.ProductTemplate;
                }

                if (PuzzleIcon != null)
                {
                    PuzzleIcon.gameObject.SetActive(ProductInfo.ProductTemplate.HasExtensionData<ConvertibleProductExtension>());
                }

                if (Background != null)
                {
                    Background.sprite = DisplayBorder ? BorderedBg : BorderlessBg;
                }

                if (Shadow != null)
                {
                    Shadow.SetActive(DisplayShadow);
                }

                UpdateUserCount();

                foreach (var cardInfo in CardInfos)
                {
                    cardInfo.Product = ProductInfo.ProductTemplate;
                }
            }
        }

        private void UpdateUserCount()
        {
            // Without a Count label, the card can only show the price widget. For a convertible
            // override template, the price label is reused to show pieces held against pieces
            // required (3 held of 10 shows "3/10") with a puzzle icon. Otherwise it shows the real
            // price.
            if (Count == null)
            {
                if (Price != null)
                {
                    if (_infoTemplate != null && _infoTemplate.HasExtensionData<ConvertibleProductExtension>())
                    {
                        var puzzleProduct = _productManager.GetWarehouse().GetProduct(_infoTemplate.Id);
                        var count = puzzleProduct == null ? 0 : puzzleProduct.Count;
                        Price.PriceLabel.text = count + "/" + _infoTemplate.GetExtensionData<ConvertibleProductExtension>().RequiredAmount;
                        Price.Icon.sprite = IconUtils.GetIcon("puzzle-white-big");
                    }
                    else
                    {
                        Price.Price = ProductInfo.Price;
                    }

                    Price.gameObject.SetActive(true);
                }
            }
            else
            {
                var userProduct = _productManager.GetWarehouse().GetProduct(ProductInfo.Id);
                // A forced count wins over the warehouse. With _forceCount 4 and 1 in the
                // warehouse, the label reads "4x".
                var count = _forceCount > 0 ? _forceCount : userProduct == null ? 0 : userProduct.Count;
                // A positive count shows the count and hides the price. A zero count hides the
                // count base and shows the price instead.
                if (count > 0)
                {
                    if (CountBase != null)
                    {
                        CountBase.gameObject.SetActive(true);
                    }

                    if (Count != null)
                    {
                        Count.text = count + "x";
                    }

                    if (Price != null)
                    {
                        Price.gameObject.SetActive(false);
                    }

                    if (PartCountBase != null)
                    {
                        PartCountBase.gameObject.SetActive(true);
                    }

                    if (PartCount != null)
                    {
                        if (ProductInfo.ProductTemplate.HasExtensionData<ConvertibleProductExtension>())
                        {
                            // This uses the warehouse count, not the forced one. With _forceCount
                            // 4, 3 in the warehouse and 10 required, the card shows "4x" and
                            // "3/10".
                            var c = userProduct == null ? 0 : userProduct.Count;
                            var requiredAmount = ProductInfo.ProductTemplate.GetExtensionData<ConvertibleProductExtension>().RequiredAmount;

                            PartCount.text = c + "/" + requiredAmount;
                        }
                        else
                        {
                            PartCount.text = "";
                        }
                    }
                }
                else
                {
                    if (CountBase != null)
                    {
                        CountBase.gameObject.SetActive(false);
                    }

                    if (Price != null)
                    {
                        Price.gameObject.SetActive(true);
                        Price.Price = ProductInfo.Price;
                    }
                }
            }
        }
    }
}
