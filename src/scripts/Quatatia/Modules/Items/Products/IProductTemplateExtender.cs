using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Service interface to get extension data for a product template or a user product
    /// </summary>
    public interface IProductTemplateExtender
    {
        /// <summary>
        /// Gets extension data for the template
        /// </summary>
        /// <param name="template">The template</param>
        /// <param name="data">The JSON data</param>
        /// <returns>An extension instance</returns>
        IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data);

        /// <summary>
        /// Gets extension data for a user product
        /// </summary>
        /// <param name="product">The user product</param>
        /// <param name="data">The JSON data</param>
        /// <returns>An extension instance</returns>
        IUserProductExtension GetExtensionData(IUserProduct product, JToken data);

        /// <summary>
        /// Gets extension data for a user product
        /// </summary>
        /// <param name="product">The user product</param>
        /// <param name="template">The template</param>
        /// <returns>An extension instance</returns>
        IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template);

        /// <summary>
        /// Checks if the given item count is reached.
        /// </summary>
        /// <param name="product">The user product.</param>
        /// <param name="oldCount">The product count.</param>
        /// <param name="newCount">The product count.</param>
        void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount);
    }
}
