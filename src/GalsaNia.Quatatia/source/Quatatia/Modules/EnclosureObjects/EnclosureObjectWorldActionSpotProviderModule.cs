/*
 * Action-spot provider for enclosure objects that also reports which animal need the object
 * serves; the factory passes Food, Care, Play or null.
 */
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.PathNetwork;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public class EnclosureObjectWorldActionSpotProviderModule : WorldActionSpotProviderModule, INeedActionSpotProviderModule
    {
        private NeedType? _needType;

        public EnclosureObjectWorldActionSpotProviderModule(PathManager pathManager, NeedType? needType)
            : base(pathManager)
        {
            _needType = needType;
        }

        /// <summary>
        /// Null means the object serves no need.
        /// </summary>
        public NeedType? NeedType { get { return _needType; } }
    }
}
