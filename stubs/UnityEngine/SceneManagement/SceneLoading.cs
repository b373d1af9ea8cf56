// Part of the Unity engine stand-in: the host's way to load its scene. The objects that the host's build
// creates through the given factory are active but their scripts sleep; then every script wakes, object by
// object in the order they were created (Awake, OnEnable), as when Unity loads a scene, so an Awake finds
// the scene's other objects with FindObjectOfType before their own Awake has run.
// CreatePrefab makes an asset object instead: outside the scene (not found, never woken), to be cloned by
// Instantiate (the clone is a scene object and wakes).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneLoading
    {
        public static void Load(Action<Func<string, GameObject>> build)
        {
            List<GameObject> created = new List<GameObject>();
            build(name =>
            {
                GameObject go = new GameObject(name, true);
                created.Add(go);
                return go;
            });
            foreach (GameObject go in created)
            {
                go.FinishConstruction();
            }
        }

        public static GameObject CreatePrefab(string name)
        {
            GameObject prefab = new GameObject(name, true);
            GameObject.All.Remove(prefab);
            return prefab;
        }
    }
}
