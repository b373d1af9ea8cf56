namespace GalsaNia.Scripts
{
	using System.Collections;
	
	/// <summary>
	/// The ILevelLoader provides basic functionality for loading level related assets and objects  
	/// </summary>
	public interface ILevelLoader {
		/// <summary>
		/// A simple IEnumerator interface for the level loader && light-weight level loader data model
		/// </summary>
		/// <returns> IEnumerator interface for the LevelLoader uses Level Data computed by the LoadLevel method</returns>
		IEnumerator Load(string level);

		/// <summary>
		/// Clears the state of the level loader 
		/// </summary>
		void Clear();
	}
}
