/*
 * Construction control for enclosures. Construction runs a CreateEnclosureCommand with the
 * entity's enclosure data. Entities created from a stored user product get back their saved cell
 * layout and extension count.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Enclosures.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;

namespace GalsaNia.Quatatia.Modules.Enclosures.Input
{
	public class EnclosureConstructionControl : EntityConstructionControl
	{
		public EnclosureConstructionControl(IProductTemplate product, bool buyItem, IUserProduct info = null, bool mayContinuePlacement = false) : base(product, buyItem, info, mayContinuePlacement)
		{
		}

		public override void Construct(GameEntity entity)
		{
			var command = new CreateEnclosureCommand(Product, entity.GetModule<EnclosureDataProvider>(), _userProduct);
			command.Execute();
		}

		public override GameEntity CreateEntity()
		{
			var entity = base.CreateEntity();
			if (_userProduct != null)
			{
				var enclosureInfo = _userProduct.Info as EnclosureUserProductInfo;
				if (enclosureInfo != null)
				{
					var enclosureData = entity.GetModule<EnclosureDataProvider>();
					// Cells are assigned first because DeserializeCurrentCells is called right
					// after and works on the restored data.
					enclosureData.Data.Cells = enclosureInfo.Cells;
					enclosureData.DeserializeCurrentCells();
					enclosureData.Data.Extensions = enclosureInfo.Extensions;
				}
			}
			return entity;
		}
	}
}
