/*
 * Carries the enclosure and breeding slot a BreedingWindow works on. Both are set once in the
 * constructor and read by the window when it lists animals and starts breeding.
 */
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class BreedingWindowAction : BaseWindowAction
    {
        public BreedingWindowAction(EnclosureDataProvider targetEnclosure, VOBreedingSlot targetSlot)
        {
            TargetEnclosure = targetEnclosure;
            TargetSlot = targetSlot;
        }

        public EnclosureDataProvider TargetEnclosure { get; private set; }

        public VOBreedingSlot TargetSlot { get; private set; }
    }
}
