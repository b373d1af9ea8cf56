/*
 * Drop handler for IUserProduct drags, with no behaviour of its own.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class DropProductHandler : DropHandler<IUserProduct>
    {
    }
}
