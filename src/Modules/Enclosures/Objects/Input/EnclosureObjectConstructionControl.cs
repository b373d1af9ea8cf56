/*
 * Handles the final step of placing an enclosure object: it looks up the enclosure on the placed
 * entity's cell and runs a CreateEnclosureObjectCommand with the product, the entity's data
 * provider and any user product. The enclosure lookup can come back null, and that null goes to
 * the command unchanged. Everything else about the construction flow comes from
 * EntityConstructionControl.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Input
{
    public class EnclosureObjectConstructionControl : EntityConstructionControl
	{
        public EnclosureObjectConstructionControl(IProductTemplate product, bool buyItem, IUserProduct info = null) : base(product, buyItem, info, false)
        {
            // Keeps whether the placement is a purchase, as passed in by the caller.
            BuyProduct = buyItem;
        }

        public override void Construct(GameEntity entity)
        {
            // Takes the first non-ground entity on the placed entity's cell that has an
            // EnclosureContainerModule. FirstOrDefault gives null when the cell has no enclosure.
            var enclosureEntity = ServiceLocator.Instance.GetService<IInstanceManager>().Current
                .EntityManager.GetNonGroundEntitiesAt(entity.Spatial.Cell)
                .FirstOrDefault(e => e.HasModule<EnclosureContainerModule>());
            var createEnclosureObjectCommand = new CreateEnclosureObjectCommand(Product, entity.GetModule<EnclosureObjectDataProvider>(), enclosureEntity, _userProduct);
            createEnclosureObjectCommand.Execute();
        }
	}
}
