/*
 * Loads the "Zoo" scene additively when the component wakes, re-parents the GameObject named after
 * that scene under Root, and then unloads the scene. It keeps the names of loaded scenes so that
 * Clear can unload them and destroy all of Root's children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalsaNia.Scripts
{
    public class LevelLoader : MonoBehaviour, ILevelLoader
    {
        public Transform Root;

        private List<string> _loaded = new List<string>();

        private void Awake()
        {
            StartCoroutine(Load("Zoo"));
        }

        public IEnumerator Load(string level)
        {
            var asyc = SceneManager.LoadSceneAsync(level, LoadSceneMode.Additive);
            // Yields on the async operation until it reports done, then waits until the end of the
            // frame before looking up the scene's root object.
            while (!asyc.isDone)
            {
                yield return asyc;
            }
            yield return new WaitForEndOfFrame();
            _loaded.Add(level);
            
            // Requires a root object named exactly like the scene. If none is found, Find returns
            // null and SetParent throws.
            GameObject levelRoot = GameObject.Find(level);
            levelRoot.transform.SetParent(Root);
            
            SceneManager.UnloadScene(level);
        }
        
        public void Clear()
        {
            foreach (var level in _loaded)
            {
                SceneManager.UnloadScene(level);
            }
            _loaded.Clear();
            Root.DestroyChildren();
        }
    }
}
