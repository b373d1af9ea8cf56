/*
 * Registers prefabs in the PrefabRepository. For an asset bundle, all GameObjects are loaded
 * asynchronously and added under their own names. Other enumerable data is added the same way, and
 * a single GameObject is added under a key that includes the definition's name.
 */
using System.Collections;
using UnityEngine;
using GalsaNia.Core.Resources;


public class PrefabTypeHandler : IResourceTypeHandler
{
    private PrefabRepository _prefabRepository;

    public PrefabTypeHandler(PrefabRepository prefabRepository)
    {
        _prefabRepository = prefabRepository;
    }


    #region IResourceTypeHandler Members

    public IEnumerator Handle(ResourceDefinition def, object data)
    {
        // The as-cast gives null for a single GameObject, which sends it to the else branch.
        IEnumerable receivedData = data as IEnumerable;

        if (data is AssetBundle)
        {
            var request = ((AssetBundle) data).LoadAllAssetsAsync<GameObject>();

            // Yields once per frame until the asynchronous load has finished.
            while (!request.isDone)
            {
                yield return null;
            }

            receivedData = request.allAssets;
        }

        if (receivedData != null)
        {
            foreach (Object o in receivedData)
            {
                GameObject go = o as GameObject;
                if (go != null)
                {
                    _prefabRepository.Add(go.name, go);
                }
            }
        }
        else
        {
            // e.g. definition "ui" and prefab "Button" give the key "ui.Button".
            GameObject go = (GameObject) data;
            _prefabRepository.Add(def.name + "." + go.name, go);
        }


        yield return null;
    }

    #endregion
}
