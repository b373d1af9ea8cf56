/*
 * Swipe trigger directions, including None, plus the horizontal or vertical swipe axis.
 */
namespace GalsaNia.Quatatia.Helper
{
	public enum SwipeTrigger
	{
		None,
		
		Left,
		Right,
		
		Up,
		Down
	}

	public enum SwipeDirection
	{
		Horizontal,
		Vertical
	}
}
