namespace Horde.Game.Tracking
{
	using Horde.Game.Influence;
	using Vectrics;

	/// <summary>
	/// Any trackable object, has a way the way to the origin.
	/// </summary>
	public interface ITrackable
	{
		/// <summary>
		/// Determines whether this instance has changed.
		///	This is used to performance optimize the update.
		///	This should recalculate visibility changes etc.
		/// </summary>
		bool HasChanged(IWorld world);

		/// <summary>
		/// Determines whether this instance is currently trackbale.
		/// Used to remove invisible entities from the seek behaviour.
		/// </summary>
		bool IsTrackable();
    
		/// <summary>
		/// First call during warming up
		/// A call to initialize the Trackables. Should force any cacluation delay.
		/// Like <see cref="HasChanged"/>.
		/// </summary>
		/// <param name="nav">The NavGrid.</param>
		void Seed(NavGrid nav);

		/// <summary>
		/// Snap an external point onto the current location.
		///	How this is calculated, is totally up to the target.
		/// </summary>
		/// <param name="pos">Position.</param>
		Vector2D Snap(Vector2D pos);
    }
}
