/*
 * Carries an optional product id; when it is set, WarehouseWindow scrolls its list to that product
 * after opening.
 */
using Assets.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts
{
	public class WarehouseWindowAction : BaseWindowAction, IItemQueryAction
	{
		public WarehouseWindowAction(MongoId searchId = null)
		{
			SearchId = searchId;
		}

		public MongoId SearchId { get; set; }
	}
}
