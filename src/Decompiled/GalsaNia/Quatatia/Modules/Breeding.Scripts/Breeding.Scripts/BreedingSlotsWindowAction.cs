/*
 * Window action that carries the slot the breeding slots window should show first; it may be null.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class BreedingSlotsWindowAction : BaseWindowAction
  {
    public BreedingSlotsWindowAction(VOBreedingSlot slot)
    {
      this.SelectedSlot = slot;
    }

    public VOBreedingSlot SelectedSlot { get; private set; }
  }
}
