/*
 * Message carrying cells to mark invalid; HideOld, true by default, makes
 * CellOverlayRenderComponent clear the current invalid squares first, while false adds to them.
 * The cells are stored by reference.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class ShowInvalidCellsMessage : IMessage
{
    private readonly object _sender;
    private readonly IEnumerable<Cell> _cells;

    public ShowInvalidCellsMessage(object sender, IEnumerable<Cell> cells, bool hideOld = true)
    {
        _sender = sender;
        _cells = cells;
        HideOld = hideOld;
    }
    public bool HideOld { get; private set; }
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
