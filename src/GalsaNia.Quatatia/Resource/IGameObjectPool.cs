using UnityEngine;

namespace GalsaNia.Quatatia.Resource
{
    /// <summary>
    /// Hands out instances of prefabs, reusing the ones returned to the pool.
    /// </summary>
    public interface IGameObjectPool
    {
        GameObject GetPrefabInstance(string prefabName);

        GameObject GetPrefabInstance(GameObject prefab);

        void DestroyPrefabPool(string prefabName);

        void ReturnPrefabInstanceToPool(GameObject prefabInstance);
    }
}
