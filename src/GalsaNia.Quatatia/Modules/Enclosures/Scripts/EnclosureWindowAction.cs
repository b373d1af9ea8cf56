/*
 * Carries the data an enclosure window is opened with: the enclosure, and which page shows first,
 * which defaults to EnclosureInfo.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
    public class EnclosureWindowAction : BaseWindowAction
    {
        public EnclosureWindowAction(EnclosureDataProvider enclosure, EnclosureWindowPage selectedPage = EnclosureWindowPage.EnclosureInfo)
        {
            Enclosure = enclosure;
            SelectedPage = selectedPage;
        }

        public EnclosureDataProvider Enclosure { get; private set; }
        public EnclosureWindowPage SelectedPage { get; private set; }
    }
}
