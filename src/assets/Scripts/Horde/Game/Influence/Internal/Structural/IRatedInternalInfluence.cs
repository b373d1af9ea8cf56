namespace Horde.Game.Influence.Internal.Structural
{
	/// <summary>
	/// Signals, that an influence can be rated for a specific grunt.
	/// Used to aid the influence weight manger.
	/// </summary>
	public interface IRatedInternalInfluence : IInternalInfluence 
	{
		/// <summary>
		/// Rate the specified grunt.
		/// </summary>
		/// <param name="grunt">Grunt.</param>
		float Rate(Grunt grunt);
	}
}
