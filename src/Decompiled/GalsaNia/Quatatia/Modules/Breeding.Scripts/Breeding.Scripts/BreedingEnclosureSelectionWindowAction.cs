/*
 * Window action that carries the breeding slot the enclosure-selection window will fill.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class BreedingEnclosureSelectionWindowAction : BaseWindowAction
  {
    public BreedingEnclosureSelectionWindowAction(VOBreedingSlot slot)
    {
      this.TargetSlot = slot;
    }

    public VOBreedingSlot TargetSlot { get; private set; }
  }
}
