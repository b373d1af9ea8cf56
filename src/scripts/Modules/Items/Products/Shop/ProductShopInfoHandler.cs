/*
 * Shop provider for ShopItemType.Product. It turns a template's "shop_info" JSON into a
 * ProductShopInfo extension and later lists those extensions as shop items. InitializeSelf
 * registers it with the shop and as a product info handler, so the product manager hands it
 * template data to parse. For buy, sell and placement it builds commands and construction controls
 * around a ProductShopInfo. Prices, buy counts and stock come from the product manager's
 * warehouse. It keeps no state besides the injected services; the "new" flags live on the
 * ProductShopInfo objects stored on the templates.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Commands;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Animals.Input;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Input;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Park.Buildings.Input;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.Grounds;
using GalsaNia.Quatatia.Modules.Enclosures.Input;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Products.Shop {
    public class ProductShopInfoHandler : InitializableService, IProductTemplateExtender, IShopItemProvider {
        private IProductManager _productManager;
        private IShopManager _shop;
        private IInstanceManager _instanceManager;
        private IUserLevelProvider _levelProvider;

        public ProductShopInfoHandler(IProductManager productManager, IMessageBus bus, IShopManager shop, IInstanceManager instanceManager, IUserLevelProvider levelProvider) : base(bus) {
            _productManager=productManager;
            _shop=shop;
            _instanceManager=instanceManager;
            _levelProvider=levelProvider;
        }

        /// <summary>
        /// Removes only the shop registration; the product info handler registration made in
        /// InitializeSelf stays in place.
        /// </summary>
        protected override void DeInitializeSelf() {
			_shop.DeregisterShopItemProvider(this, ShopItemType.Product);
		}
		
		protected override void InitializeSelf() {
			_shop.RegisterShopItemProvider(this, ShopItemType.Product);
            _productManager.RegisterProductInfoHandler(this);
			IsInitializedSelf = true ;
		}

        /// <summary>
        /// Contributes nothing to user products; both user-product overloads return null, and only
        /// template data is extended.
        /// </summary>
        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
        {
            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template)
        {
            return null;
        }

        /// <summary>
        /// Returns null when the JSON has no "shop_info" key, so such templates never become shop
        /// items. A missing "valid_sellers" or "shop_categories" gives an empty list or array.
        /// Missing numeric or boolean keys read as their default value through Value&lt;T&gt;.
        /// </summary>
        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            if(data["shop_info"] != null)
            {
                JToken shop_info = data["shop_info"];
                var sellers = shop_info["valid_sellers"];
                System.Collections.Generic.List<string> validSellers = new System.Collections.Generic.List<string>();
                if(sellers != null)
                {
                    foreach(JToken seller in sellers)
                    {
                        validSellers.Add(seller.ToString());
                    }
                }

                var adapter = new JsonDotNetConverter();

                IBasePrice price;

                // A JSON array price becomes a VOCompositePrice with Amount 1 holding each element
                // in order. For example, two price objects give two entries. Any other token is
                // deserialized as one IBasePrice.
                if(shop_info["price"].Type == JTokenType.Array)
                {
                    VOCompositePrice compositePrice = new VOCompositePrice { Prices = new List<IBasePrice>(), Amount = 1 };
                    foreach(JToken tok in shop_info["price"])
                    {
                        compositePrice.Prices.Add(adapter.DeserializeObject<IBasePrice>(tok.ToString()));
                    }
                    price = compositePrice;
                }
                else
                {
                    price = adapter.DeserializeObject<IBasePrice>(shop_info["price"].ToString());
                }

                var jTokenCategories = shop_info["shop_categories"];
                List<ShopCategory> shopCategories = new List<ShopCategory>();
                if(jTokenCategories != null)
                {
                    foreach(JToken tok in jTokenCategories)
                        shopCategories.Add(EnumConverter<ShopCategory>.Convert(tok.ToString(), true));
                }

                var productShopInfo = new ProductShopInfo {
                    Price = price,
                    SellPrice = shop_info.Value<uint>("sell_price"),
                    ProductTemplate = template,
                    ValidSellers = validSellers, 
                    MinLevel = shop_info.Value<int>("min_level"),
                    BuyLimitStart = shop_info.Value<float>("buy_limit_start"),
                    BuyLimitIncrease = shop_info.Value<float>("buy_limit_increase"),
                    BuyLimitIncreaseAmount = shop_info.Value<float>("buy_limit_increase_amount"),
                    BuyLimitMax = shop_info.Value<int>("buy_limit_max"),
                    Categories = shopCategories.ToArray(),
                    UnlockRequired =  shop_info.Value<bool>("unlock_required")
                    
                };

                return productShopInfo; 
            }

            return null;
        }

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
        }

        /// <summary>
        /// Lazy iterator: templates are walked only when the caller enumerates. Templates without a
        /// ProductShopInfo extension are skipped.
        /// </summary>
        public IEnumerable<IShopItem> GetShopItems()
        {
            foreach(IProductTemplate handler in _productManager.GetTemplates())
            {
                ProductShopInfo info;
                if(handler.HasExtensionData(out info))
                {
                    yield return info; 
                }
            }
        }

        /// <summary>
        /// Linear scan by Id that returns the first matching template carrying shop info. It
        /// returns null when no template matches or none of the matches has shop info.
        /// </summary>
        private ProductShopInfo GetItem(string id)
        {
            foreach(var item in _productManager.GetTemplates())
            {
                if(item.Id != id)
                    continue;

                if(item.HasExtensionData<ProductShopInfo>())
                {
                    return item.GetExtensionData<ProductShopInfo>();
                }
            }

            return null;
        }

        /// <summary>
        /// The item is cast to ProductShopInfo, so passing any other IShopItem throws
        /// InvalidCastException.
        /// </summary>
        public BuyItemCommand GetBuyCommand(IShopItem item, uint amount, IPrice modifiedPrice = null)
        {
            return new BuyShopProductCommand((ProductShopInfo)item, amount, modifiedPrice);
        }

        public IBasePrice GetSellPrice(IShopItem item, MongoId userItemId = null)
        {
            IUserProduct userProduct = _productManager.GetWarehouse().GetProductById(userItemId);
            // Uses the item's base SellPrice unless the user product has Info, which then derives
            // a modified price from that base. The result is always in the default currency.
            uint sellPrice = userProduct.Info == null ? item.SellPrice : userProduct.Info.GetModifiedSellPrice(item.SellPrice);
            return new VOPrice(sellPrice, Currency.Default);
        }

        public SellItemCommand GetSellCommand(IShopItem item, uint amount, MongoId userItemId = null)
        {
            return new SellShopProductCommand((ProductShopInfo) item, amount, userItemId);
        }

        /// <summary>
        /// Resolves the ProductShopInfo stored on the template by Id rather than writing to the
        /// passed item. It returns true only when the flag actually changed, and false when nothing
        /// was found or the flag already matched.
        /// </summary>
        public bool ToggleNew(IShopItem item, bool isNew)
        {
            ProductShopInfo productInfo = GetItem(item.Id);

            if (productInfo == null)
                return false;

            if (productInfo.IsNew != isNew)
            {
                productInfo.IsNew = isNew;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A product the user has never owned reports 0 purchases.
        /// </summary>
        public int GetBuyAmount(IShopItem item)
        {
            IUserProduct product = _productManager.GetWarehouse().GetProduct(item.Id, null, false);

            if(product == null )
            {
                return 0;
            }

            return product.BuyCount;
        }

        public EntityConstructionControl GetConstructionControle(IShopItem item, object draggedItem, bool buyItem) {
            // Picks the first warehouse product with this id that is still in stock. When none has
            // a positive Count, null is passed on to the overload.
            IUserProduct userProduct = _productManager.GetWarehouse().GetProducts().FirstOrDefault( each => each.ProductId == item.Id && each.Count > 0 );
            return GetConstructionControle(item, draggedItem, buyItem, userProduct );
        }

        /// <summary>
        /// Returns null for items that are not ProductShopInfo. Otherwise it picks the control
        /// class from the template's construction plan category, and any other category falls back
        /// to the base EntityConstructionControl. The template is expected to carry an
        /// IConstructionPlan, which is looked up again for each compared branch.
        /// </summary>
        public EntityConstructionControl GetConstructionControle(IShopItem item, object draggedItem, bool buyItem, IUserProduct userProduct) {
            if(item is ProductShopInfo)
            {
                IProductTemplate product = (item as ProductShopInfo).ProductTemplate;
                

                EntityConstructionControl controle = null;
                if(product.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.Animal)
                {
                    controle = new AnimalConstructionControl(product: product, buyItem, userProduct );
                }
                else if(product.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.EnclosureObject)
                {
                    controle = new EnclosureObjectConstructionControl(product: product, buyItem, userProduct );
                }
                else if(product.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.Building)
                {
                    controle = new BuildingConstructionControl(product: product, buyItem, userProduct );
                }
                else if(product.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.Decoration)
                {
                    controle = new DecorationConstructionControl(product: product, buyItem, userProduct );
                }
                else if(product.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.EnclosureDeco)
                {
                    controle = new EnclosureDecoConstructionControl(product: product, buyItem, userProduct );
                }
                else if(product.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.Ground)
                {
                    controle = new GroundConstructionControl(product: product, buyItem, userProduct);
                }
                else if(product.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.Enclosure)
                {
                    controle = new EnclosureConstructionControl(product: product, buyItem, userProduct);
                }
                else
                {   
                    controle = new EntityConstructionControl(product: product, buyItem, userProduct);
                }
                
                return controle;
            }

            return null;
        }
    }
}
