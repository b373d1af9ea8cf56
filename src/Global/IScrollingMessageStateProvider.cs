using System;
using UnityEngine;

/// <summary>
/// What a scrolling text shows and where, while it is shown; <see cref="Kill"/> ends it early.
/// </summary>
public interface IScrollingMessageStateProvider
{
    string Text { get; }

    Vector3 WorldPosition { get; }

    event EventHandler Kill;
}
