using UnityEngine;

/// <summary>
/// Look-ups and settings over a game object's place in the hierarchy.
/// </summary>
public static class GameObjectHierarchyExtensions
{
    /// <summary>The first T on the game object itself or, failing that, on the nearest parent having one.</summary>
    public static T GetComponentUpwards<T>(this GameObject gameObject) where T : class
    {
        var current = gameObject == null ? null : gameObject.transform;
        while (current != null)
        {
            var component = current.gameObject.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
            current = current.parent;
        }
        return null;
    }

    /// <summary>Puts the game object and all its children, at any depth, on the layer.</summary>
    public static void SetLayerOnAll(this GameObject gameObject, int layer)
    {
        if (gameObject == null)
        {
            return;
        }
        gameObject.layer = layer;
        var transform = gameObject.transform;
        for (var i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetLayerOnAll(layer);
        }
    }
}
