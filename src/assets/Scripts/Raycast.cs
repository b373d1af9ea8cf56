/*
 * Immutable result of a raycast: whether it was handled, whether it hit, and which entity, each
 * fixed at construction.
 */
using GalsaNia.Core.Game.Entities;

public class RaycastResult
{
    private readonly bool     _handled;
    private readonly bool     _hit;
    private readonly GameEntity   _entity;

    public RaycastResult(bool handled, bool hit, GameEntity entity)
    {
        _handled = handled;
        _hit = hit;
        _entity = entity;
    }

    public bool   Handled   { get { return _handled; } }
    public bool   Hit       { get { return _hit;     } }
    public GameEntity Entity    { get { return _entity;  } }
}
