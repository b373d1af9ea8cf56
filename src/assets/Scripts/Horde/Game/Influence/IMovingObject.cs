namespace Horde.Game
{
	using Horde.Game.Influence;
	using Vectrics;

	/// <summary>
	/// Forces are Vector2D values, so motion is planar; a force of (3, 4) has an impact magnitude
	/// of 5.
	/// </summary>
	public interface IMovingObject : IPositionDirectionProvider
	{
		/// <summary>
		/// Applies the external force onto the MovingObject. Works similar to being hit by another object.
		/// Like for example a ball hitting the wall. 
		/// </summary>
		/// <param name="posWorld">The absolute position in the world, where the force impacts.
		/// With regards to the objects body and col shape.</param>
		/// <param name="force">The acting force. Length is the magnitude of the impact</param>
		void ApplyExternalForce(Vector2D posWorld, Vector2D force);

		/// <summary>
		/// A convenience getter for the objects integrated Body.
		/// </summary>
		Horde.Body Body { get; }

		/// <summary>
		/// Gets the description. Controll values like max velocity and acceleration should be
		/// acquired through this getter.
		/// </summary>
		/// <value>The description.</value>
		Horde.BodyDesc Description { get; }
	}
}
