using GalsaNia.Quatatia.Modules.Mongo;

namespace Assets.Quatatia.Modules.Windows
{
    /// <summary>
    /// A window action that opens its window on one item (warehouse, shop).
    /// </summary>
    public interface IItemQueryAction
    {
        MongoId SearchId { get; set; }
    }
}
