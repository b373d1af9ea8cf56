using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Warehouse
{
    /// <summary>
    /// User products warehouse service interface
    /// </summary>
    public interface IWarehouseManager
    {
        /// <summary>
        /// Gets the product count.
        /// </summary>
        /// <param name="templateId">The template identifier.</param>
        /// <returns>The product count</returns>
        int GetProductCount(string templateId);

        /// <summary>
        /// Gets the product buy count.
        /// </summary>
        /// <param name="templateId">The template identifier.</param>
        /// <returns>The product buy count</returns>
        int GetBuyCount(string templateId);

        /// <summary>
        /// Gets all products.
        /// </summary>
        IEnumerable<IUserProduct> GetProducts();

        /// <summary>
        /// Gets a product.
        /// </summary>
        /// <param name="templateId">The template identifier.</param>
        /// <param name="info">The optional user product info or null if not wanted</param>
        /// <param name="ignoreInfoMatch">if set to <c>true</c> [ignore information match].</param>
        IUserProduct GetProduct(string templateId, IUserProductInfo info = null, bool ignoreInfoMatch = false);

        /// <summary>
        /// Gets a product by id
        /// </summary>
        /// <param name="userProductId">The product instance id</param>
        /// <returns>The user product</returns>
        IUserProduct GetProductById(MongoId userProductId);

        /// <summary>
        /// Removes a product.
        /// </summary>
        /// <param name="templateId">The template identifier.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="used">if set to <c>true</c> [used].</param>
        void RemoveProduct(string templateId, int amount = 1, bool used = false);

        /// <summary>
        /// Removes a product by id.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="used">if set to <c>true</c> [used].</param>
        void RemoveProductById(MongoId id, int amount = 1, bool used = false);

        /// <summary>
        /// Adds a product.
        /// </summary>
        /// <param name="templateId">The template identifier.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="increaseXpCount">if set to <c>true</c> [increase xp count].</param>
        /// <param name="info">The optional user product info or null if not wanted</param>
        /// <param name="userProductId">The optional user product id or null if not wanted</param>
        /// <returns>
        /// The user product
        /// </returns>
        IUserProduct AddProduct(string templateId, uint amount = 1, bool increaseXpCount = true, IUserProductInfo info = null, MongoId userProductId = null);

        /// <summary>
        /// Toggles the new state of the user product.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        void ToggleNew(IUserProduct item, bool isNew);

        /// <summary>
        /// Unlocks the given product.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <returns> The unlocked product</returns>
        IUserProduct UnlockProduct(string productId);

        /// <summary>
        /// Determines whether the specified product is maunally unlocked.
        /// </summary>
        /// <param name="templateId">The product identifier.</param>
        /// <returns>
        /// Manually unlocked state
        /// </returns>
        bool IsProductManuallyUnlocked(string templateId);
    }
}
