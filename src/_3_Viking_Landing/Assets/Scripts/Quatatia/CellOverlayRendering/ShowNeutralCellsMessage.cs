/*
 * Message carrying cells for neutral overlay squares; CellOverlayRenderComponent replaces every
 * current neutral square with one square per cell, so an empty sequence clears them.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class ShowNeutralCellsMessage : IMessage
{
    private readonly object _sender;
    private readonly IEnumerable<Cell> _cells;

    public ShowNeutralCellsMessage(object sender, IEnumerable<Cell> cells)
    {
        _sender = sender;
        _cells = cells;
    }
    public object Sender
    {
        get
        {
            return _sender;
        }
    }
    public IEnumerable<Cell> Cells
    {
        get
        {
            return _cells;
        }
    }
}
