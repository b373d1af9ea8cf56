/*
 * Enumerates five animal food kinds: grass, grain, meat, fruit and fish.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Park
{
	public enum AnimalFoodType
	{
		Grass,
		Grain,
		Meat,
		Fruit,
		Fish
	}
}
