namespace Horde.Game
{
	/// <summary>
	/// The world offers a set of convenience objects and methods.
	/// </summary>
	public interface IWorld
	{
		/// <summary>
		/// Read-only access; callers cannot swap the grid or the scene.
		/// </summary>
		NavGrid NavGrid { get; }

		Scene Scene { get; }
	}
}
