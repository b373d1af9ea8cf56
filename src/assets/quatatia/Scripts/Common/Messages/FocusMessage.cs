/*
 * An immutable message, declared in the global namespace, that carries a target cell and a tween
 * flag (default true). It also carries a lock-input-afterwards flag (default false), optional
 * focused bounds, and an optional callback that takes a Cell and returns bool.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class FocusMessage : MessageBase
{
    public FocusMessage(Cell cell, object sender, bool tween=true, bool lockInputAfterwards = false, Rectangle2D focusedBounds = null, Func<Cell, bool> onFocused = null) : base(sender)
    {
        Cell = cell;
        Tween = tween;
        LockInputAfterwards = lockInputAfterwards;
        FocusedBounds = focusedBounds;
        OnFocused = onFocused;
    }

    public Cell Cell { get; private set; }
    public bool LockInputAfterwards { get; private set; }
    public bool Tween { get; private set; }
    public Rectangle2D FocusedBounds { get; private set; }
    public Func<Cell, bool> OnFocused {get;private set;}
}
