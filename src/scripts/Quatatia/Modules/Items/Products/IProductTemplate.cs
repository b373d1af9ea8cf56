using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Interface that defines a product template.
    /// </summary>
    public interface IProductTemplate : IExtensionDataProvider
    {
        /// <summary>
        /// The categories that the product is in.
        /// </summary>
        List<ProductCategory> Categories { get; }

        /// <summary>
        /// The product id.
        /// </summary>
        Mongo.MongoId Id { get; }

        /// <summary>
        /// The product skin.
        /// </summary>
        string Skin { get; }

        /// <summary>
        /// The min level.
        /// </summary>
        int MinLevel { get; }

        /// <summary>
        /// The product rarity.
        /// </summary>
        ProductRarity Rarity { get; }

        /// <summary>
        /// If the item is available in friend gifts or not
        /// </summary>
        bool InFriendGift { get; }

        /// <summary>
        /// Gets the translation key of the item
        /// </summary>
        string Translation { get; }

        /// <summary>
        /// Gets the translation key of the items description
        /// </summary>
        string DescriptionTranslation { get; }
    }
}
