using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Interface for user product extensions.
    /// </summary>
    public interface IUserProductExtension : IExtensionData
    {
        /// <summary>
        /// The user product.
        /// </summary>
        IUserProduct UserProduct { get; set; }
    }
}
