/// <summary>
/// How a <see cref="ZoomCameraMessage"/> zooms the camera: to a fixed zoom, back to the zoom before it, a step in or out.
/// </summary>
public enum ZoomType
{
    FIXED,
    REVERT,
    IN,
    OUT
}
