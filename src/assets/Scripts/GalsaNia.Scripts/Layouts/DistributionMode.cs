namespace GalsaNia.Scripts.Layout
{
	public enum DistributionMode : int
	{
		/// <summary>
		/// Default is 0; for example, 4 points are placed 90 degrees apart.
		/// </summary>
		Default = 0,		// Distributes the points evenly on the given shape ( 360 / #points = 2 # rotation for the next point)
		EvenOffset = 1		// Distributes the points with the given offset from each other
	}
}
