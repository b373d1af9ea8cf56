/*
 * Recycles scene instances of prefabs, kept in sets keyed by prefab name. GetPrefabInstance by
 * name resolves the prefab through the repository, then hands out a pooled inactive instance or
 * instantiates a new one. ReturnPrefabInstanceToPool deactivates an instance and files it under
 * its GameObject name, which is why new instances are renamed to the prefab name.
 * DestroyPrefabPool destroys the pooled instances of one prefab and drops its key, after which
 * returned instances of that prefab are destroyed instead of pooled.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Resource
{
    public class GameObjectPool : IGameObjectPool
    {
        /// <summary>
        /// A key exists only after the first request for that prefab; only instances sitting in the
        /// pool are tracked, not those handed out.
        /// </summary>
        private Dictionary<string, HashSet<GameObject>> _pool;
        private PrefabRepository _prefabRepo;

        public GameObjectPool(PrefabRepository prefabRepo)
        {
            _pool = new Dictionary<string, HashSet<GameObject>>();
            _prefabRepo = prefabRepo;
        }

        public GameObject GetPrefabInstance(string prefabName)
        {
            if (_prefabRepo.Contains(prefabName))
                return GetPrefabInstance(_prefabRepo.GetEntry(prefabName));
            // An unknown name gives null instead of throwing.
            return null;
        }

        public GameObject GetPrefabInstance(GameObject prefab)
        {
            string prefabName = prefab.name;
            HashSet<GameObject> instances;
            // Creating the set here is what lets later returns of this prefab's instances be
            // pooled instead of destroyed.
            if (!_pool.TryGetValue(prefabName, out instances))
            {
                instances = new HashSet<GameObject>();
                _pool[prefabName] = instances;
            }
            // Unity's overloaded null check also skips instances that were destroyed while pooled.
            GameObject instance = instances.FirstOrDefault(e => e != null);
            // we call it an instance, but if none exists, we create a new one and manage it
            // as an instance afterwards
            if (instance == null)
            {
                instance = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                // Replaces Unity's default "(Clone)" name so the name lookup on return finds this
                // pool key.
                instance.name = prefabName;
            }
            else
            {
                instance.SetActive(true);
                instances.Remove(instance);

            }
            return instance;
        }

        public void DestroyPrefabPool(string prefabName)
        {
            GameObject prefab = _prefabRepo.GetEntry(prefabName);
            if (prefab != null)
            {
                //destroy all pooled objects
                HashSet<GameObject> instances;
                if (_pool.TryGetValue(prefabName, out instances) && instances != null)
                    foreach (GameObject instance in instances)
                        if (instance != null) GameObject.Destroy(instance);
                _pool[prefabName] = null;

                // With the key gone, ReturnPrefabInstanceToPool destroys any instance of this
                // prefab that is still handed out.
                _pool.Remove(prefabName);
            }
        }

        public void ReturnPrefabInstanceToPool(GameObject prefabInstance)
        {
            prefabInstance.SetActive(false);
            // Detached so the pooled object no longer moves with its old parent or gets destroyed
            // along with it.
            prefabInstance.transform.SetParent(null, false);

            if(_pool.ContainsKey(prefabInstance.name))
            {
                _pool[prefabInstance.name].Add(prefabInstance);
            } else
            {
                GameObject.Destroy(prefabInstance);
            }
        }
    }
}
