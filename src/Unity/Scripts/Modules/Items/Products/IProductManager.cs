using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Items.Warehouse;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Service interface to handle all products and product templates
    /// </summary>
    public interface IProductManager : IInitializable
    {
        /// <summary>
        /// Gets the user products warehouse
        /// </summary>
        /// <returns>The user products warehouse</returns>
        IWarehouseManager GetWarehouse();

        /// <summary>
        /// Registers the product information handler
        /// </summary>
        /// <param name="handler">The information handler</param>
        void RegisterProductInfoHandler(IProductTemplateExtender handler);

        /// <summary>
        /// Gets a product template by id
        /// </summary>
        /// <param name="templateId">The product template id</param>
        /// <returns>The product template or null, if it has not been found</returns>
        IProductTemplate GetTemplate(string templateId);

        /// <summary>
        /// Gets a product template by its skin name
        /// </summary>
        /// <param name="skinName">The product skin name</param>
        /// <returns>The product template or null, if it has not been found</returns>
        IProductTemplate GetTemplateBySkin(string skinName);

        /// <summary>
        /// Gets all product templates
        /// </summary>
        /// <returns>A collection containing all product templates</returns>
        System.Collections.Generic.IEnumerable<IProductTemplate> GetTemplates();

        /// <summary>
        /// Creates a user product from a template
        /// </summary>
        /// <param name="productId">The product template id</param>
        /// <param name="info">The optional user product info or null if not wanted</param>
        /// <param name="userProductId">The optional user product id or null if not wanted</param>
        /// <returns>The user product instance connected with the template</returns>
        IUserProduct CreateUserProduct(string productId, IUserProductInfo info = null, MongoId userProductId = null);

        /// <summary>
        /// Initializes the architecture to user product connections.
        /// </summary>
        /// <param name="userProduct">The VO to init.</param>
        void InitUserProduct(VOUserProduct userProduct);
    }
}
