using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using UnityEngine;

/// <summary>
/// A UI element that follows a point of the park (a pin, a context menu, a scrolling text): each update it is placed
/// where the point is seen on screen, plus a screen offset, in its root canvas' units; it can be scaled with the
/// camera's zoom and hidden while the point is off screen.
/// </summary>
public abstract class MoveToGameObject : MonoBehaviour
{
    protected static CameraComponent _camera;

    public float ManualOffsetX;

    public float ManualOffsetY;

    protected bool _doScale;

    protected bool _disableIfInvisble;

    /// <summary>
    /// Keeps the element on screen (at the screen's edge) while its point is off screen.
    /// </summary>
    public bool DoKeepInBounds;

    private Vector2 _lastScreenPosition;

    private bool _placed;

    // the children it hid itself while its point was off screen, the ones it shows again
    private readonly List<GameObject> _hidden = new List<GameObject>();

    public RectTransform RootCanvasRectTransform { get; set; }

    /// <summary>
    /// The point followed, unless a subclass gives it (<see cref="GetWorldPosition"/>).
    /// </summary>
    public Vector3 WorldPosition { get; set; }

    /// <summary>
    /// Whether the point was on screen at the last update.
    /// </summary>
    public bool IsOnScreen { get; private set; }

    public void Awake()
    {
        if (_camera == null)
        {
            _camera = FindObjectOfType<CameraComponent>();
        }
        OnAwake();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual Vector3 GetWorldPosition()
    {
        return WorldPosition;
    }

    protected virtual void GetScreenSpaceOffset(out float x, out float y)
    {
        x = ManualOffsetX;
        y = ManualOffsetY;
    }

    protected virtual float Scale
    {
        get { return 1f; }
    }

    public void UpdatePosition()
    {
        UpdatePosition(false);
    }

    /// <summary>
    /// Places the element over its point; unless forced, nothing is done while the point stays at the same screen position.
    /// </summary>
    public void UpdatePosition(bool force)
    {
        Vector2 screen = WorldGUIUtils.WorldToScreenPoint(GetWorldPosition());
        float offsetX;
        float offsetY;
        GetScreenSpaceOffset(out offsetX, out offsetY);
        screen = new Vector2(screen.x + offsetX, screen.y + offsetY);
        IsOnScreen = screen.x >= 0f && screen.y >= 0f && screen.x <= Screen.width && screen.y <= Screen.height;
        if (DoKeepInBounds)
        {
            screen = new Vector2(Mathf.Clamp(screen.x, 0f, Screen.width), Mathf.Clamp(screen.y, 0f, Screen.height));
        }
        if (!force && _placed && screen == _lastScreenPosition)
        {
            return;
        }
        _placed = true;
        _lastScreenPosition = screen;

        float canvasScale = 1f;
        if (RootCanvasRectTransform != null && RootCanvasRectTransform.localScale.x > 0f)
        {
            canvasScale = RootCanvasRectTransform.localScale.x;
        }
        var rectTransform = transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = new Vector2(screen.x / canvasScale, screen.y / canvasScale);
        }
        else
        {
            transform.position = new Vector3(screen.x, screen.y, transform.position.z);
        }
        if (_doScale)
        {
            float scale = Scale;
            transform.localScale = new Vector3(scale, scale, scale);
        }

        if (_disableIfInvisble)
        {
            bool visible = IsOnScreen || DoKeepInBounds;
            foreach (Transform child in transform)
            {
                if (!visible && child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                    _hidden.Add(child.gameObject);
                }
            }
            if (visible)
            {
                foreach (GameObject child in _hidden)
                {
                    if (child != null)
                    {
                        child.SetActive(true);
                    }
                }
                _hidden.Clear();
            }
        }
    }
}
