/*
 * Keeps the player's warehouse: a list of user products with counts, XP counts and unlock and
 * "new" flags. Products are found by template id plus an optional info match, or by their own id.
 * Add and remove calls change the counts and publish ProductsChangedMessage on the bus. The set of
 * products flagged new is stored in PlayerPrefs as comma-joined ids. It is rewritten on every
 * ToggleNew and restored in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Warehouse;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Warehouse {
    public class WarehouseManager : IWarehouseManager {
        IMessageBus _bus;
        List<IUserProduct> _userProducts;
        IProductManager _productManager;

        /// <summary>
        /// PlayerPrefs key for the comma-separated ids of products flagged new.
        /// </summary>
        private const string PLAYERPREFS_NEW_WAREHOUSE_ITEMS = "new_warehouse_items";

        public WarehouseManager(IMessageBus bus, IProductManager productManager, VOUserProduct[] userProducts) {
            this._bus = bus;
            this._productManager = productManager;
            this._userProducts = userProducts.Cast<IUserProduct>().ToList();
            // Runs after _userProducts is filled, because restoring the flags looks each stored id
            // up in that list.
            LoadNewItemsList();
        }

        private void SaveNewItemsList() {
            // For example, new products with ids a1 and b2 are stored as "a1,b2". An empty set
            // stores an empty string.
            string ids = string.Join(",", GetProducts().Where(i => i.IsNew).Select(i => i.Id.Value).ToArray());
            PlayerPrefs.SetString(PLAYERPREFS_NEW_WAREHOUSE_ITEMS, ids);
        }

        private void LoadNewItemsList() {
            if(PlayerPrefs.HasKey(PLAYERPREFS_NEW_WAREHOUSE_ITEMS)) {
                string[] ids = PlayerPrefs.GetString(PLAYERPREFS_NEW_WAREHOUSE_ITEMS).Split(',');

                // Ids with no matching product are skipped, so stale entries are dropped on the
                // next save.
                foreach(string id in ids) {
                    IUserProduct product = GetProductById(id);

                    if(product != null) {
                        product.IsNew = true;
                    }
                }
            }
        }

        public void ToggleNew(IUserProduct item, bool isNew) {
            item.IsNew = isNew;
            SaveNewItemsList();

            // Saving happens before publishing, so listeners see the persisted state.
            _bus.Publish(new NewWarehouseItemsMessage(this));
        }

        public IEnumerable<IUserProduct> GetProducts() => _userProducts;

        /// <summary>
        /// With info null and ignoreInfoMatch false, only a product whose Info is also null
        /// matches. The first match in list order is returned, or null if none.
        /// </summary>
        public IUserProduct GetProduct(string templateId, IUserProductInfo info = null, bool ignoreInfoMatch = false) {
            foreach(IUserProduct product in _userProducts) {
                if(product.ProductId == templateId) {
                    if(ignoreInfoMatch || ProductInfosMatch(product.Info, info)) {
                        return product;
                    }
                }
            }
            return null;
        }

        public bool IsProductManuallyUnlocked(string templateId) {
            IUserProduct product = GetProduct(templateId);
            return product != null && product.ManuallyUnlocked;
        }

        /// <summary>
        /// Two nulls count as equal. One null never matches. Otherwise the comparison is left to
        /// Matches.
        /// </summary>
        private bool ProductInfosMatch(IUserProductInfo info, IUserProductInfo other) {
            if(info == null && other == null) {
                return true;
            }
            if(info == null || other == null) {
                return false;
            }
            return info.Matches(other);
        }

        public IUserProduct GetProductById(MongoId id) {
            foreach(IUserProduct product in _userProducts) {
                if(product.Id == id) {
                    return product;
                }
            }
            return null;
        }

        public IUserProduct AddProduct(string templateId, uint amount = 1, bool increaseXpCount = true, IUserProductInfo info = null, MongoId userProductId = null) {
            // A given userProductId takes priority and ignores templateId and info for the lookup.
            // Without one, the product is found by template and exact info match.
            IUserProduct product = (userProductId != null) ? GetProductById(userProductId) : GetProduct(templateId, info);

            if(product == null) {
                // no product present yet
                product = _productManager.CreateUserProduct(templateId, info, userProductId);
                _userProducts.Add(product);
            }

            // For example, Count 2 and amount 3 give Count 5, and XpCount rises by 3 too when
            // increaseXpCount is true.
            product.Count += (int)amount;

            if(increaseXpCount) {
                product.XpCount += (int)amount;
            }

            product.LastUpdated = EpochTime.NOW();

            // Only products in the construction category become new, and only on a real XP-raising
            // addition when not already flagged. ToggleNew then saves and publishes its own
            // message.
            if(increaseXpCount && amount > 0 && !product.IsNew) {
                if(product.ProductTemplate.Categories.Contains(ProductCategory.construction)) {
                    ToggleNew(product, true);
                }
            }

            _bus.Publish(new ProductsChangedMessage(this));
            return product;
        }

        public void RemoveProductById(MongoId id, int amount = 1, bool used = false) {
            IUserProduct product = this.GetProductById(id);
            // Expects a product to be found. The count is subtracted as given, with no floor at
            // zero.
            InternalRemoveProduct(product, amount, used);
        }

        public void RemoveProduct(string templateId, int amount = 1, bool used = false) {
            IUserProduct product = GetProduct(templateId);
            InternalRemoveProduct(product, amount, used);
        }

        private void InternalRemoveProduct(IUserProduct product, int amount = 1, bool used = false) {
            product.Count -= amount;

            // when this product unit is *not* used to complete an order, reduce xp count -> for instance when deleting an already finished object from the warehouse
            // note: this can also reduce the xp count when this product unit still exists somewhere in the world, but that should be ok in this case
            if(used) {
                // Used units lower XP directly, floored at 0. For example, XpCount 7 minus 2 gives
                // 5. Otherwise XP is only capped at the new count: Count 5 to 3 with XpCount 7
                // gives 3.
                product.XpCount = Math.Max(0, product.XpCount - amount);
            } else {
                product.XpCount = Math.Min(product.XpCount, product.Count);
            }

            // If any product sharing this template id is flagged new, the new flag of the product
            // being removed is cleared.
            IUserProduct newProduct = GetProducts().FirstOrDefault(each => each.ProductId == product.ProductId && each.IsNew == true);
            if(newProduct != null) {
                ToggleNew(product, false);
            }

            _bus.Publish(new ProductsChangedMessage(this));
        }

        /// <summary>
        /// Sums all entries of the template regardless of their info, unlike GetProduct, which
        /// returns a single entry.
        /// </summary>
        public int GetProductCount(string templateId) {
            int count = 0;
            foreach(IUserProduct product in _userProducts) {
                if(product.ProductId == templateId) {
                    count += product.Count;
                }
            }
            return count;
        }

        public int GetBuyCount(string templateId) {
            // The lookup uses a null info, so only the info-less entry's buy count is reported.
            IUserProduct product = this.GetProduct(templateId);
            if(product != null) {
                return product.BuyCount;
            }
            return 0;
        }

        /// <summary>
        /// Creates an info-less entry if needed and sets the unlock flag. No bus message is
        /// published here.
        /// </summary>
        public IUserProduct UnlockProduct(string productId) {
            IUserProduct product = GetProduct(productId);

            if(product == null) {
                // no product present yet
                product = _productManager.CreateUserProduct(productId);
                _userProducts.Add(product);
            }

            product.ManuallyUnlocked = true;
            return product;
        }
    }
}
