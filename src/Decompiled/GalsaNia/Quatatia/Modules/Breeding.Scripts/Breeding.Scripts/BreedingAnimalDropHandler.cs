/*
 * Restricts a breeding drop target to animals of one gender. The gender test comes first, so the
 * base drop rules only run for a matching animal.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class BreedingAnimalDropHandler : DropHandler<AnimalDataProvider>
  {
    /// <summary>
    /// Set per drop target, so one target can take only males and another only females.
    /// </summary>
    public Gender AllowedGender;

    protected override bool MayDrop(AnimalDataProvider droppedObject)
    {
      return droppedObject.Data.Gender == this.AllowedGender && base.MayDrop(droppedObject);
    }
  }
}
