// Part of the Unity engine stand-in: scenes. There is one scene, made by the host; loading another
// scene (an engine asset, not present here) completes without adding anything.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string _name;
        private readonly int _buildIndex;

        internal Scene(string name, int buildIndex)
        {
            _name = name;
            _buildIndex = buildIndex;
        }

        public string name
        {
            get { return _name; }
        }

        public int buildIndex
        {
            get { return _buildIndex; }
        }

        public bool isLoaded
        {
            get { return _name != null; }
        }

        public GameObject[] GetRootGameObjects()
        {
            return GameObject.All.Where(g => g.transform.parent == null).ToArray();
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static readonly List<string> Loaded = new List<string> { "Main" };

        public static int sceneCount
        {
            get { return Loaded.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Loaded[0], 0);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Debug.LogWarning("Scene '" + sceneName + "' is not part of this player: nothing is loaded.");
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        public static bool UnloadScene(string sceneName)
        {
            // Nothing is ever unloaded here, so the answer is always false; Unity gives true when
            // a scene is unloaded.
            return false;
        }
    }
}
