using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Consumables
{
    /// <summary>
    /// Interface for the service which handles user actions
    /// </summary>
    public interface IConsumablesManager
    {
        /// <summary>
        /// Consumes the given product on behalf of it's consumable extension data
        /// </summary>
        /// <param name="item">The product to be consumed</param>
        void Consume(IUserProduct item);
    }
}
