/*
 * Product template extension data that can run an effect through HandleEffect.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public interface ISpecialProductInfo : IProductTemplateExtension, IExtensionData
    {
        void HandleEffect();
    }
}
