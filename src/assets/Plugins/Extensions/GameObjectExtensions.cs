/*
 * Calls SetActive only when the object's own active flag differs from the requested value.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static void SetActiveWithCheck(this GameObject go, bool value)
    {
        if (value && !go.activeSelf)
            go.SetActive(true);
        if (!value && go.activeSelf)
            go.SetActive(false);
    }
}
