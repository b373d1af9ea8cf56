/*
 * Bus message that ConvertProductCommand publishes after a conversion. It carries only its sender.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
    public class ProductConvertedMessage : MessageBase
    {
        public ProductConvertedMessage(object sender) : base(sender)
        {
        }
    }
}
