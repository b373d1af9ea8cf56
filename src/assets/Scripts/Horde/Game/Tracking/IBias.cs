namespace Horde.Game.Tracking
{
	using Vectrics;

	/// <summary>
	/// Bias maks adds a penalty, to tiles which are close to a natural obstacle/wall/
	/// </summary>
	public interface IBias
	{
		/// <summary>
		/// A read-only grid; callers can read costs but cannot replace the grid.
		/// </summary>
		ScalarGrid Costs { get; }
	}
}
