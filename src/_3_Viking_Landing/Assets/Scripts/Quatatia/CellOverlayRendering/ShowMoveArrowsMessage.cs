/*
 * Message asking for move arrows around a group of cells. Directions is a flag set that chooses
 * which arrows appear, and ArrowsInvalid switches them to the red sprites.
 * CellOverlayRenderComponent tests bit i for arrow i, so East, South, West and North light +X, +Y,
 * -X and -Y. All combines the four bits into 15; None shows no arrows.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;

public class ShowMoveArrowsMessage : IMessage
{
    private readonly object _sender;
    private readonly IEnumerable<Cell> _cells;
    private readonly Direction _directions;
    private readonly bool _arrowsInvalid;

    public ShowMoveArrowsMessage(object sender, IEnumerable<Cell> cells, Direction directions, bool arrowsInvalid)
    {
        _sender = sender;
        _cells = cells;
        _directions = directions;
        _arrowsInvalid = arrowsInvalid;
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

    public Direction Directions
    {
        get
        {
            return _directions;
        }
    }

    public bool ArrowsInvalid
    {
        get { return _arrowsInvalid; }
    }

    [Flags]
    public enum Direction
    {
        None = 0,
        East = 1,
        South = 2,
        West = 4,
        North = 8,
        All = East | South | West | North
    }
}
