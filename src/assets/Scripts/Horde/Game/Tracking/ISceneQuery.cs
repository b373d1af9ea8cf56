namespace Horde.Game.Tracking
{
	using System.Collections.Generic;

	/// <summary>
	/// T is constrained to Collidable; mask is a plain int passed through.
	/// </summary>
	public interface ISceneQuery
	{
		/// <summary>
		/// Query the scene, by using the specific parameters. The type in this case is determendesignate
		/// via the <typeparamref name="T"/> parameter.
		/// </summary>
		/// <param name="scene">The queryable scene.</param>
		/// <param name="mask">Mask.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		IEnumerable<T> Query<T>(Scene scene, int mask) where T : Collidable;
	}
}
