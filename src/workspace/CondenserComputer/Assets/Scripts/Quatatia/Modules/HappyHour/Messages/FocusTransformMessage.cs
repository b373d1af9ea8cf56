/*
 * A bus message that carries a world position to focus on, together with the object that sent it.
 * Both values are set once in the constructor and are read-only afterwards.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

public class FocusTransformMessage : IMessage
{
    private readonly Vector3 _target;
    private readonly object _sender;



    public FocusTransformMessage(Vector3 target, object sender)
    {
        _target = target;
        _sender = sender;
    }

    public Vector3 Target
    {
        get { return _target; }
    }

    public object Sender
    {
        get { return _sender; }
    }
}
