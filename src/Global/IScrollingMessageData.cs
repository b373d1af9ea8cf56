using UnityEngine;

/// <summary>
/// A text scrolling up from a point of the park and fading from one colour to another.
/// </summary>
public interface IScrollingMessageData
{
    Sprite Icon { get; }

    Color StartColor { get; }

    Color EndColor { get; }

    float Time { get; }

    float ScrollDistance { get; }

    IScrollingMessageStateProvider State { get; }

    Vector2 FixOffset { get; }
}
