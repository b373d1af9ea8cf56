/*
 * Wraps the inventory-based entity creation for grounds. When the placed product has a positive
 * XpCount, it counts the ground in the "ground_built" statistic before the base command runs.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park.Commands;

namespace GalsaNia.Quatatia.Modules.Grounds
{
    public class CreateGroundCommand : CreateEntityFromInventoryCommand
    {
        private GroundDataProvider _ground;
        
        public CreateGroundCommand(IProductTemplate product, GroundDataProvider ground, IUserProduct userProduct)
            : base(product, ground, userProduct)
        {
            _ground = ground;
        }

        protected override void ExecuteCommand()
        {
            if (_userProduct.XpCount > 0) // Count only paid ground
            {
                _statistics.IncrementStat("ground_built", 1);
            }
            // The statistic is updated first; creation itself is left entirely to the base
            // command.
            base.ExecuteCommand();
        }
    }
}
