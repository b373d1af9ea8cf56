using System;
using GalsaNia.Core.Game;
using UnityEngine;

/// <summary>
/// What a scrolling text shows and where, while it is shown; <see cref="Kill"/> ends it early.
/// </summary>
public interface IScrollingMessageStateProvider
{
    string Text { get; }

    /// <summary>
    /// The cell the text rises from; texts of one cell are shown one after another.
    /// </summary>
    Cell Cell { get; }

    Vector3 WorldPosition { get; }

    event EventHandler Kill;
}
