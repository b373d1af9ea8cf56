namespace Horde.Game.Tracking.Targets
{
	using Vectrics;

	/// <summary>
	/// Signals, that an origin is also a potential penality source.
	/// Hence when setting this sources as an origin, the produced <see cref="Path"/>
	/// will take the penalty into account.
	/// This is useful if you wish to make a way <see cref="Predator"/> type distrustful, but still allowing him in the enclosure
	/// </summary>
	public interface IPenaltySource
	{
		/// <summary>
		/// Gets the penalty.
		/// </summary>
		/// <returns>The penalty.</returns>
		/// <param name="pos">Position to query.</param>
		float GetPenalty(Vector2D pos);
	}
}
