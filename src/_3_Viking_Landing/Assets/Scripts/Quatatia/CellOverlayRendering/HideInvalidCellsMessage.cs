/*
 * Message carrying a sender and a cell sequence; CellOverlayRenderComponent releases the used
 * invalid squares at those cells. The sequence is stored by reference.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

internal class HideInvalidCellsMessage : IMessage
{
    private readonly object _sender;
    private readonly IEnumerable<Cell> _cells;

    public HideInvalidCellsMessage(object sender,IEnumerable<Cell> cells)
    {
        _sender = sender;
        _cells = cells;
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
