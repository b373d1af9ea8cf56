/*
 * Cursor kinds for dragging; Balloon has no explicit value, so it takes the next one, 7.
 */
namespace GalsaNia.Quatatia.Input.DragDrop
{
	public enum DragCursorType: int
	{
		Default = 0,
		AnimalFeed = 1,
		AnimalPlay = 2,
		CleanEnclosure = 3,
		WaterPlant = 4,
		CleanGarbage = 5,
		CatchAnimals = 6,
		Balloon,
	}
}
