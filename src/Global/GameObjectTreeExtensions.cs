using UnityEngine;

/// <summary>
/// Lookups and settings over a game object and the objects above or below it.
/// </summary>
public static class GameObjectTreeExtensions
{
    /// <summary>
    /// The <typeparamref name="T"/> (a component type or an interface) on the object or the nearest object above it; null if none.
    /// </summary>
    public static T GetComponentUpwards<T>(this GameObject go) where T : class
    {
        for (Transform current = go != null ? go.transform : null; current != null; current = current.parent)
        {
            foreach (Component component in current.GetComponents<Component>())
            {
                T found = component as T;
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Puts the object and every object below it on <paramref name="layer"/>.
    /// </summary>
    public static void SetLayerOnAll(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayerOnAll(layer);
        }
    }
}
