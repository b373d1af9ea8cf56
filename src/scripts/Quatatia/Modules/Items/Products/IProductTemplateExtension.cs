using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Represents product extension data
    /// </summary>
    public interface IProductTemplateExtension : IExtensionData
    {
        /// <summary>
        /// Gets or sets the template of the product connected with the extension.
        /// </summary>
        /// <value>
        /// The extended product.
        /// </value>
        IProductTemplate ProductTemplate { get; set; }
    }
}
