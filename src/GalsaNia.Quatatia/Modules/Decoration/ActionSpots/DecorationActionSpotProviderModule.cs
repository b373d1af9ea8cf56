/*
 * Path-network module that creates a DecorationActionSpot for each cell it is asked for. Every
 * spot shares this module's decoration data and gets the owning entity's cell as its world
 * position, so Owner must be set first.
 */
using GalsaNia.Quatatia.Modules.PathNetwork;

namespace GalsaNia.Quatatia.Modules.Decoration.ActionSpots
{
    public class DecorationActionSpotProviderModule : ActionSpotProviderModule
    {
        private DecorationDataProvider _deco;

        public DecorationActionSpotProviderModule(PathManager pathManager, DecorationDataProvider deco)
            : base(pathManager)
        {
            _deco = deco;
        }

        internal override IActionSpot CreateActionSpot(Core.Game.Cell cell)
        {
            return new DecorationActionSpot(cell, _deco, Owner.Spatial.Cell.ToWorldPos());
        }
    }
}
