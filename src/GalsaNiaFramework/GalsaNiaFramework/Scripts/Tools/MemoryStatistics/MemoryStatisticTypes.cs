
namespace GalsaNia.BW.Game.Unity
{
	/// <summary>
	/// Represents different game resource types wich could be analyzed for memory statistics.
	/// </summary>
	public enum MemoryDataType
	{
		/// <summary>
		/// Values are implicit, starting at 0 with Mesh; inserting or reordering members renumbers
		/// every later one.
		/// </summary>
		Mesh,				// => Meshes, MeshFilters
		RenderTexture,		// => Rendertextures
		Audio,				// => Audio Clips
		AudioManager,		// => Audio Listeners, Audio Sources, AudioMixerGroups
		Animation,			// => Animations, Animator, AnimationClips
		Texture,			// => Textures (Renderer Materials)
		Materials,			// => Materials
		Shader,				// => Shader Resources
		AssetBundle, 		// => AssetBundle manifests
		Script,				// => Script assets (SerializedFile, Unity.TextAsset, MonoScript)
		GameObject, 		// => GameManager, GameObject
		Components,			// => Components, Transform, Renderer, LODGroup
		ScriptableObject,	// => ScriptableObject	
		Other, 				// => Other resources
	}
}
