using UnityEngine;

/// <summary>
/// Sizing of UI rectangles.
/// </summary>
public static class RectTransformExtensions
{
    /// <summary>
    /// Gives the rectangle this size, around its pivot, whatever its anchors.
    /// </summary>
    public static void SetSize(this RectTransform rectTransform, Vector2 size)
    {
        Vector2 change = size - rectTransform.rect.size;
        rectTransform.sizeDelta = rectTransform.sizeDelta + change;
    }
}
