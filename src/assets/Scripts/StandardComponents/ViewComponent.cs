/*
 * Bus messages that drive CameraComponent: one asks for a zoom change, the other resets the camera
 * to its start-up pose.
 */
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

public class ZoomCameraMessage : MessageBase
{
    public ZoomType Type
    {
        get;
        private set;
    }

    public float NewZoomValue
    {
        get;
        private set;
    }

    public bool UseTween
    {
        get;
        private set;
    }

    /// <summary>
    /// Defaults to a tweened zoom to 0.7; CameraComponent reads NewZoomValue only for FIXED zooms.
    /// </summary>
    public ZoomCameraMessage(object sender, ZoomType type, float newZoom = 0.7f, bool useTween = true)
        : base(sender)
    {
        Type = type;
        NewZoomValue = newZoom;
        UseTween = useTween;
    }
}

public class ResetCameraMessage : MessageBase
{
    public ResetCameraMessage(object sender)
        : base(sender)
    {
    }
}
