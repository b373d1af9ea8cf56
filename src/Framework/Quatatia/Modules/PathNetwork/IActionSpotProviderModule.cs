/*
 * Lists a module's action spots and sets occupation for all of them with one flag.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public interface IActionSpotProviderModule
    {
        IEnumerable<IActionSpot> ActionSpots { get; }

        void OccupyAllActionSpots(bool enabled);
    }
}
