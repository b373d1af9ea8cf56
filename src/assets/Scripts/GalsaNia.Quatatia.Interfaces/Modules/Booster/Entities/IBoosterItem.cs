/*
 * Booster content entry: its id, an opened flag, and a product id plus the product template.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.Modules.Mongo;

	public interface IBoosterItem
	{
		MongoId Id { get; }

		bool Opened { get; }

		MongoId ProductId { get; }
		
		IProductTemplate Product { get; }
	}
}
