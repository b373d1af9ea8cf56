namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
    /// <summary>
    /// Service interface for managing product conversion
    /// </summary>
    public interface IProductConverterManager
    {
        /// <summary>
        /// Converts the current product to the user product
        /// </summary>
        /// <param name="product">User product data</param>
        void ConvertProduct(IUserProduct product);

        /// <summary>
        /// Tries to find the corresponding product source for a product holder
        /// </summary>
        /// <param name="productId">The product holder id</param>
        /// <returns>The product source template</returns>
        IProductTemplate FindProductSource(string productId);
    }
}
