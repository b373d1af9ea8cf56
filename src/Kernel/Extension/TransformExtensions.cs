/*
 * Transform helpers: destroying all children, a depth-first search by name, and summing local
 * positions up to an ancestor.
 */
using UnityEngine;

public static class TransformExtensions
{
	public static void DestroyChildren(this Transform root)
	{
		int childCount = root.childCount;
		// Children are taken from the last index down. Destroy only takes effect later, so
		// DetachChildren unparents them at once and childCount is 0 immediately.
		for(int i = childCount - 1; i >= 0; i--)
		{
			Object.Destroy(root.GetChild(i).gameObject);
		}
		root.DetachChildren();
	}

	/// <summary>
	/// Checks this transform first, then each child subtree in order, and returns the first match
	/// or null.
	/// </summary>
	public static GameObject FindGameObjectInChildren(this Transform o, string id)
	{
		if(o.name == id)
		{
			return o.gameObject;
		}
		else
		{
			foreach (Transform t in o)
			{
				GameObject tr = t.FindGameObjectInChildren(id);
				if(tr != null)
				{
					return tr;
				}
			}
		}
		return null;
	}

    /// <summary>
    /// Adds local positions up the parent chain, stopping below rootTransform. Parent rotation and
    /// scale are ignored, so the result is exact only when they are identity; without a matching
    /// ancestor it sums up to the top-level object.
    /// </summary>
    public static Vector3 GetPositionLocalToRoot(this Transform t, Transform rootTransform)
    {
        if(t.parent != null && t.parent != rootTransform)
        {
            return t.localPosition + GetPositionLocalToRoot(t.parent, rootTransform);
        }
        return t.localPosition;
    }
}
