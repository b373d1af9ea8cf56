/*
 * An action spot provider that also reports a need type, which may be null.
 */
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.PathNetwork;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public interface INeedActionSpotProviderModule : IActionSpotProviderModule
    {
        NeedType? NeedType { get; }
    }
}
