using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Interface that defines a user product.
    /// </summary>
    public interface IUserProduct : IExtensionDataProvider
    {
        /// <summary>
        /// The product id.
        /// </summary>
        MongoId Id { get; }

        /// <summary>
        /// The count.
        /// </summary>
        int Count { get; set; }

        /// <summary>
        /// The xp count.
        /// </summary>
        int XpCount { get; set; }

        /// <summary>
        /// The buy count.
        /// </summary>
        /// <value>
        /// The buy count.
        /// </value>
        int BuyCount { get; set; }

        /// <summary>
        /// The product id.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// The product template.
        /// </summary>
        IProductTemplate ProductTemplate { get; }

        /// <summary>
        /// The time that this product got updated
        /// </summary>
        EpochTime LastUpdated { get; set; }

        /// <summary>
        /// The new flag.
        /// </summary>
        /// <value>
        /// The new flag.
        /// </value>
        bool IsNew { get; set; }

        /// <summary>
        /// The extended buy count.
        /// </summary>
        /// <value>
        /// The extended buy count.
        /// </value>
        int ExtendedBuyCount { get; set; }

        /// <summary>
        /// The user product info.
        /// </summary>
        IUserProductInfo Info { get; }

        /// <summary>
        /// if need a manual unlock, unlocking this product worked 
        /// </summary>
        bool ManuallyUnlocked { get; set; }

        /// <summary>
        /// Sets the info.
        /// </summary>
        /// <param name="info">The info.</param>
        void SetInfo(IUserProductInfo info);
    }
}
