/*
 * Walks up the transform hierarchy, nearest parent first, and returns the first component of type
 * T it finds. The object's own GameObject is never checked, and null is returned once the root is
 * passed.
 */
using UnityEngine;

public static class ComponentExtensions
{
    public static T GetComponentInParents<T>(this Component @this)
        where T : Component
    {
        Component parent = @this.transform.parent;
        if (parent == null)
            return null;

        T component = parent.GetComponent<T>();
        if (component == null)
            component = parent.GetComponentInParents<T>();

        return component;
    }
}
