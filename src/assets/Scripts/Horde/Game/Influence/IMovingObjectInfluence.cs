namespace Horde.Game.Influence
{
	using Vectrics;

	/// <summary>
	/// Call Evaluate before reading Force or Torque, since both report its result; Apply runs
	/// later, within FixedUpdate.
	/// </summary>
	public interface IMovingObjectInfluence
	{
		/// <summary>
		/// Used to Evaluate the Influence for a given target. Can be used for an assessment, like a distance or
		/// rating. It is called as early as possible befor the physics are getting applied. It is equal or
		/// greater to FixedUpdate.
		/// </summary>
		/// <param name="target">A target MovingObject, which serves as a reference for the evaluation.</param>
		void Evaluate(IMovingObject target);

		/// <summary>
		/// Applys the influence onto an object.
		/// It is called within FixedUpdate.
		/// </summary>
		/// <param name="target">Target.</param>
		void Apply(IMovingObject target);

		/// <summary>
		/// Gets the evaluated result.
		/// </summary>
		/// <value>The force.</value>
		Vector2D Force { get; }

		/// <summary>
		/// Gets the torque evaluated result.
		/// </summary>
		/// <value>The torque.</value>
		float Torque { get; }
	}
}
