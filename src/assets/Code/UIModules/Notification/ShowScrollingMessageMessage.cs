/*
 * Message that carries everything a scrolling label needs: colors, fade time, scroll distance,
 * screen offset, an optional icon, and a state provider for text and position. The short
 * constructor fills in standard values and wraps a text and cell in a
 * ScrollingMessageStateProvider. That provider's Kill event ignores subscribers, so those labels
 * end only when their time runs out.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using UnityEngine;

public class ShowScrollingMessageMessage : IMessage, IScrollingMessageData
{
    private const float StandardScrollDistance = 160;
    private const float StandardFadingTime = 3f;
    /// <summary>
    /// Default offset, 60 units below the tracked point.
    /// </summary>
    private static readonly Vector2 StandardFixOffset = new Vector2(0,-60);

    public ShowScrollingMessageMessage(object sender, IScrollingMessageStateProvider state, Color startColor, Color endColor, float scrollDistance, float time,
        Vector2 fixOffset, Sprite icon = null)
    {
        _state = state;
        _time = time;
        // A zero vector counts as unset, so an exact (0,0) offset can't be requested; it becomes
        // (0,-60).
        if (fixOffset != default(Vector2))
        {
            _fixOffset = fixOffset;
        }
        else
        {
            _fixOffset = StandardFixOffset;
        }
       
        _sender = sender;
        _startColor = startColor;
        _endColor = endColor;
        _scrollDistance = scrollDistance;
        Icon = icon;
    }

    public ShowScrollingMessageMessage(object sender, string text, Color color, Cell cell, Vector2 fixedOffset = default(Vector2), Sprite icon = null) 
        : this(sender, new ScrollingMessageStateProvider(text, cell), color, new Color(color.r, color.g, color.b, 0f), StandardScrollDistance, StandardFadingTime,fixedOffset, icon)
    {
    }

    private readonly Color _startColor;
    private readonly Color _endColor;
    private readonly float _time;
    private readonly float _scrollDistance;
    private readonly IScrollingMessageStateProvider _state;
    private readonly object _sender;
    private readonly Vector2 _fixOffset;
    public Sprite Icon { get; private set; }

    public Color StartColor { get { return _startColor; } }
    public Color EndColor { get { return _endColor; } }
    public float Time { get { return _time; } }
    public float ScrollDistance { get { return _scrollDistance; } }
    public IScrollingMessageStateProvider State { get { return _state; } }
    public object Sender { get { return _sender; } }
    public Vector2 FixOffset { get { return _fixOffset; } }
} 

public class ScrollingMessageStateProvider : IScrollingMessageStateProvider
{
    private readonly string _locakey;
    private readonly Cell _cell;

    public ScrollingMessageStateProvider(string locakey, Cell cell)
    {
        _locakey = locakey;
        _cell = cell;
    }

    /// <summary>
    /// Returns the key as given; ScrollingTextBehavior localizes it.
    /// </summary>
    public string Text { get { return _locakey; } }

    public Cell Cell { get { return _cell; } }

    /// <summary>
    /// Recomputed from the cell on each read.
    /// </summary>
    public Vector3 WorldPosition { get { return _cell.ToWorldPos(); } }

    /// <summary>
    /// Both accessors discard the handler, so the event is never raised.
    /// </summary>
    public event EventHandler Kill
    {
        add { }
        remove { }
    }
}
