// Stands in for NGUI's NGUITools helpers that the game calls: adding a prefab's copy under a parent and
// destroying an object.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }

        return go;
    }

    public static void Destroy(Object obj)
    {
        if (obj == null)
        {
            return;
        }

        var go = obj as GameObject;
        if (go != null)
        {
            go.transform.SetParent(null);
        }

        Object.Destroy(obj);
    }
}
