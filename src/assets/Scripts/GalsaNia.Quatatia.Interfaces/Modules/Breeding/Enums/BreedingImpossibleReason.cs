/*
 * Reasons breeding cannot start. None is the last member, with value 5, so the default value 0 is
 * NoBreedingBuilding.
 */
namespace GalsaNia.Quatatia.Modules.Breeding
{
	public enum BreedingImpossibleReason
	{
		NoBreedingBuilding, 
		NoFreeSlots, 
		NoAnimals, 
		NoLair,
		NoLairUpgrade, 
		None
	}
}
