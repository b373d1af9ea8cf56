/*
 * Message carrying the unit grid direction of a clicked move arrow, such as (0, -1) for -Y.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

public class MoveArrowClickedMessage : MessageBase
{
    public MoveArrowClickedMessage(object sender, Vector2 direction) : base(sender)
    {
        Direction = direction;
    }

    public Vector2 Direction { get; private set; }
}
