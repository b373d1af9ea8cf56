/*
 * Floating text label that follows a world position on screen, scrolls upward and fades out over
 * the message's time, then destroys itself. Init must run right after instantiation: it takes the
 * colors, timing, offset and state provider from the message data, and Update relies on those
 * fields. The base class positions the label through GetWorldPosition, GetScreenSpaceOffset and
 * Scale. The provider's Kill event ends the label early.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ScrollingTextBehavior : MoveToGameObject
{
    private const float NonFadingTime = 0.5f;
    private const float MNonFading = 2f;
    private const float CNonFading = -1f;

    private Text _label;

    public Image Icon;

    private readonly Color _invisibleColor = new Color(0,0,0,0);

    private Color _color;
    private Color _targetColor;
    private float _fadeTime;
    private float _scrollingDistance;
    private IScrollingMessageStateProvider _state;
    private float _startTime;
    private float _scrollOffset;
    private Vector2 _fixOffset;
    private static ILocalization _localization;

    public void Init(IScrollingMessageData data, RectTransform rootCanvasRect)
    {
        RootCanvasRectTransform = rootCanvasRect;
        _color = data.StartColor;
        _targetColor = data.EndColor;
        _fadeTime = data.Time;
        _scrollingDistance = data.ScrollDistance;
        _state = data.State;
        _fixOffset = data.FixOffset;

        _state.Kill += OnKill;

        _label = gameObject.GetComponent<Text>();
        _label.color = _color;
        // The text is treated as a localization key when that key exists, and is otherwise shown
        // as is.
        _label.text = GetText(_state.Text);

        if(data.Icon == null)
        {
            Icon.gameObject.SetActive(false);
        }
        else
        {
            Icon.sprite = data.Icon;
        }       
    }

    private string GetText(string text)
    {
        if (_localization == null)
        {
            // Cached statically once found; while the service is missing, the lookup repeats on
            // every call.
            _localization = ServiceLocator.Instance.GetService<ILocalization>();
        }
        if (_localization == null || !_localization.HasKey(text))
        {
            // services are not yet initialized. 
            return text;
        }

        return _localization.GetString(text);
    }

    private void OnKill(object sender, EventArgs e)
    {
        Destroy();
    }

    public new void Awake()
    {
        base.Awake();
        _doScale = false;
        // Timing starts at instantiation, which happens before Init runs.
        _startTime = Time.time;
    }

    public void Update()
    {
	    _label.text = GetText(_state.Text); // to get clone and strike as well
        // A zero or negative time turns off both the animation and self-destruction, so only Kill
        // then removes the label.
        if (_fadeTime <= 0f)
            return;

        var deltaT = (Time.time - _startTime) / _fadeTime;
        // Stays 0 for the first half of the time, then rises linearly to 1: with a time of 3, it
        // is 0 at 1.5 s and 0.5 at 2.25 s.
        var progress = Math.Max(0f, deltaT * MNonFading + CNonFading);
        // The sine eases the fade; at progress 0.5 the color is about 71% of the way to the end
        // color.
        _label.color = Color.Lerp(_color, _targetColor, (float)Math.Sin(progress * Math.PI / 2));
        Icon.color = Color.Lerp(Color.white, _invisibleColor, (float)Math.Sin(progress * Math.PI/2));
        // The scroll eases out over the whole time: a distance of 160 at 1.5 of 3 seconds gives
        // about 113.
        _scrollOffset = (float)(_scrollingDistance * Math.Sin(deltaT * Math.PI / 2));

        if (Time.time > _startTime + _fadeTime)
        {
            Destroy();
        }
    }

    // perform in late update because tver scroll (over hex cells) changes position in update
    private void LateUpdate()
    {
        UpdatePosition(false);
    }

    private void Destroy()
    {
        // Unparented first so it leaves the parent's children at once; Destroy itself takes effect
        // at the end of the frame.
        transform.SetParent(null);
        Destroy(gameObject);
    }

    protected override void GetScreenSpaceOffset(out float x, out float y)
    {
        x = _fixOffset.x;     // less than -> more left (screen center = 0)
        y = _fixOffset.y + _scrollOffset; // less than -> more down (screen center = 0)
    }

    protected override Vector3 GetWorldPosition()
    {
        // Read every frame, so the label follows a moving provider.
        return _state.WorldPosition;
    }

    protected override float Scale
    {
        // Label size follows the camera zoom.
        get { return MoveToGameObject._camera.Zoom; }
    }

}
