/*
 * Circle orientation: 0 is counterclockwise, 1 is clockwise.
 */
namespace GalsaNia.Scripts.Layout
{
	public enum CircleDirection : int
	{
		Counterclockwise = 0,
		Clockwise = 1
	}
}
