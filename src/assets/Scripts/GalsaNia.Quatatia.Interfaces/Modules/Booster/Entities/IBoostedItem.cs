/*
 * Pairs a product template with an item id; booster templates list these as Boosted.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.Modules.Mongo;

	public interface IBoostedItem
	{
		IProductTemplate ItemTemplate { get; }
		
		MongoId ItemId { get; }
	}
}
