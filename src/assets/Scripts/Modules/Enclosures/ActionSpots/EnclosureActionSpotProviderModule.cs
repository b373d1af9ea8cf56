/*
 * A provider that builds one EnclosureActionSpot per cell. Each spot it creates shares this
 * enclosure's container and animal tracker, so all of them react to the same enclosure state.
 */
using GalsaNia.Quatatia.Modules.PathNetwork;

namespace GalsaNia.Quatatia.Modules.Enclosures.ActionSpots
{
    public class EnclosureActionSpotProviderModule : ActionSpotProviderModule
    {
        AnimalsInEnclosureTrackerModule _data;
        EnclosureContainerModule _enclosure;

        public EnclosureActionSpotProviderModule(PathManager pathManager, EnclosureContainerModule enclosure, AnimalsInEnclosureTrackerModule data) : base(pathManager)
        {
            _enclosure = enclosure;
            this._data = data;
        }

        internal override IActionSpot CreateActionSpot(Core.Game.Cell cell)
        {
            return new EnclosureActionSpot(cell, _enclosure, _data);
        }
    }
}
