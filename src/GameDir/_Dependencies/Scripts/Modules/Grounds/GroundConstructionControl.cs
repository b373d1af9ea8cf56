/*
 * Places a ground tile by replacing any ground already on the target cell. It removes the first
 * other entity there that carries a GroundDataProvider, then runs a CreateGroundCommand for the
 * new entity.
 */
using System.Linq;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;

using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Grounds
{
    public class GroundConstructionControl : EntityConstructionControl
    {
        public GroundConstructionControl(IProductTemplate product, bool buyItem, IUserProduct info = null) : base(product, buyItem, info, true)
        {
        }
        
        public override void Construct(GameEntity entity)
        {
            // Remove the first other entity on this cell that has a GroundDataProvider
            var groundToRemove = entity.EntityManager.GetEntitiesAt(entity.Spatial.Cell).Except(Enumerable.Repeat(entity, 1)).FirstOrDefault(
                e => e.HasModule<GroundDataProvider>()
            );
            // Only the entity's own cell is searched, so at most one existing ground is removed
            // per call; an empty cell skips the removal.
            if (groundToRemove != null) {
                groundToRemove.GetModule<GroundDataProvider>().CommitEntityRemoval();
            }

            // Uses the new entity's data provider and the user product passed to the constructor.
            var command = new CreateGroundCommand(Product, entity.GetModule<GroundDataProvider>(), _userProduct);
            command.Execute();
        }
    }
    
}
