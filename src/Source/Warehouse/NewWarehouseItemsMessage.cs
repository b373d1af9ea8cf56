using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Warehouse
{
    /// <summary>
    /// message gets sent if new items are in "the warehouse"
    /// </summary>
    public class NewWarehouseItemsMessage : MessageBase
    {
        /// <summary>
        /// Carries no payload beyond the sender; receivers must query the warehouse.
        /// </summary>
        public NewWarehouseItemsMessage(object sender) : base(sender)
        {
        }
    }
}
