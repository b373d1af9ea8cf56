/*
 * Moves and turns the camera on a ground plane at y = 0: bus messages set zoom levels, and a
 * two-finger touch gesture zooms or rotates. The camera itself moves along its forward direction
 * to zoom, while its parent transform is rotated around the ground point at screen centre to turn
 * the view. _tweening blocks zoom input while a LeanTween zoom or rotation runs, and its
 * completion callback clears the flag. Zoom is stored as a number clamped to 0..MaxZoom, and every
 * change is turned into a step that SetCameraZoom applies.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

public class CameraComponent : MonoBehaviour
{
    /// <summary>
    /// Upper bound on _currentZoom; the lower bound is 0, and both message and pinch zoom clamp to
    /// this range.
    /// </summary>
    public static float MaxZoom = 1.8f;

    public Camera mainCamera;
    public float ZoomSpeed;
    public float ZoomStepSize;
    public Transform MoveArrows;

    private const float MouseWheelModificator = 0.25f;

    /// <summary>
    /// _currentZoom is the zoom applied so far; _lastZoom is the value before the latest message
    /// zoom, which REVERT returns to.
    /// </summary>
    private float _currentZoom, _lastZoom;
    private bool _tweening;
    private IMessageBus _messageBus;
    private bool _rotationSnapped;
    /// <summary>
    /// Rotation and pinch amounts summed over a two-finger gesture until one passes its threshold
    /// and decides whether the gesture rotates or zooms.
    /// </summary>
    private float _rotationAngleBuffer;
    public float ZoomThreshold = 0.1f;
    public float RotationSpeed = 1f;
    public float RotationTreshold = 7.5f;
    private float _zoomMagnitudeBuffer;

    private Vector3 _initialParentLocalPosition;
    private Quaternion _initialParentLocalRotation;

    /// <summary>
    /// Total applied rotation in degrees, kept in (-360, 360) by AdjustRotationOffset.
    /// </summary>
    private float _cameraRotationOffset = 0;
    public float CameraRotationOffset
    {
        get { return _cameraRotationOffset; }
    }
    /// <summary>
    /// Set by a FIXED zoom; REVERT works only while it is set and clears it.
    /// </summary>
    private bool _fixedZoom = false;

    private void Awake()
    {
        mainCamera.AdjustFoV(); 

        // Parent pose at start-up, restored by OnResetCamera.
        _initialParentLocalPosition = transform.parent.localPosition;
        _initialParentLocalRotation = transform.parent.localRotation;

        _currentZoom = 0;
        _rotationSnapped = true;
        _rotationAngleBuffer = 0;
        _zoomMagnitudeBuffer = 0;

        _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _messageBus.Subscribe<ZoomCameraMessage>(OnZoomCamera);
        _messageBus.Subscribe<ResetCameraMessage>(OnResetCamera);
    }

    private void OnResetCamera(ResetCameraMessage msg)
    {
        _currentZoom = 0f;
        _rotationSnapped = true;
        _rotationAngleBuffer = 0f;
        _zoomMagnitudeBuffer = 0f;

        transform.parent.localPosition = _initialParentLocalPosition;
        transform.parent.localRotation = _initialParentLocalRotation;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    private void OnZoomCamera(ZoomCameraMessage obj)
    {
        // Zoom messages that arrive during a tween are dropped, not queued.
        if (!_tweening)
        {
            float newZoom;
            if (obj.Type == ZoomType.FIXED)
            {
                newZoom = obj.NewZoomValue;
                _fixedZoom = true;
            }
            else if (obj.Type == ZoomType.REVERT)
            {
                if (_fixedZoom)
                {
                    newZoom = _lastZoom;
                    _fixedZoom = false;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // IN and OUT step by 0.3 from the current zoom; with zoom 1.7 and MaxZoom 1.8, IN
                // gives 2.0, clamped to 1.8.
                newZoom = ((obj.Type == ZoomType.IN) ? _currentZoom + 0.3f: _currentZoom - 0.3f);
            }

            newZoom = Mathf.Clamp(newZoom, 0f, MaxZoom);
            _lastZoom = _currentZoom;

            if (obj.UseTween)
            {
                // Tweens the absolute zoom value over 0.3 seconds; OnTweenCameraZoom turns each
                // value into a step from _currentZoom.
                var tvalue = LeanTween.value(this.gameObject, _currentZoom, newZoom, 0.3f);
                tvalue.setOnUpdate(OnTweenCameraZoom);
                tvalue.onComplete = OnTweenCameraZoomComplete;
                tvalue.tweenType = LeanTweenType.easeOutSine;

                _tweening = true;
            }
            else
            {
                // Without a tween the whole change is applied at once as a single step.
                float zoomStep = newZoom - _currentZoom;
                _currentZoom = newZoom;

                SetCameraZoom(zoomStep);
            }
        }
    }

    private void OnTweenCameraZoom(float newZoom)
    {
        // Tween callbacks carry absolute values, so only the difference from the last applied zoom
        // moves the camera.
        float zoomStep = newZoom - _currentZoom;
        _currentZoom = newZoom;

        SetCameraZoom(zoomStep);
    }

    private void OnTweenCameraZoomComplete()
    {
        _tweening = false;
    }

    void Update()
    {
        UpdateCamera();
    }
    
    private void UpdateCamera()
    {
        if (Input.touchCount > 0)
        {
            var firstFinger = Input.GetTouch(0);
            if (Input.touchCount == 2)
            {
                var secondFinger = Input.GetTouch(1);

                // Finger positions of the previous frame are found by subtracting this frame's
                // deltaPosition, both in viewport units.
                var firstPrev = Camera.main.ScreenToViewportPoint(firstFinger.position) - Camera.main.ScreenToViewportPoint(firstFinger.deltaPosition);
                var secondPrev = Camera.main.ScreenToViewportPoint(secondFinger.position) - Camera.main.ScreenToViewportPoint(secondFinger.deltaPosition);

                var prevMagnitude = (firstPrev - secondPrev ).magnitude;
                    
                var currentMagnitude = (Camera.main.ScreenToViewportPoint(firstFinger.position) - Camera.main.ScreenToViewportPoint(secondFinger.position)).magnitude;
                // Positive when the fingers move closer together, negative when they spread apart.
                var deltaMagnitudeDiff = prevMagnitude - currentMagnitude;

                float rotationAngle = 0;
                Vector3 firstPrevNormalized = secondPrev - firstPrev;
                Vector3 currentNormalized =  Camera.main.ScreenToViewportPoint(secondFinger.position) - Camera.main.ScreenToViewportPoint(firstFinger.position);
                // Signed change in the angle of the line between the two fingers from last frame
                // to this one, in degrees.
                rotationAngle = (Mathf.Atan2(currentNormalized.y,currentNormalized.x)-Mathf.Atan2(firstPrevNormalized.y,firstPrevNormalized.x)) * Mathf.Rad2Deg;
                
                // Rotation is checked before zoom, so it wins when both buffers pass; once a
                // buffer passes its threshold it stops growing, which locks the gesture into that
                // mode until the fingers lift. With RotationTreshold 7.5, frames that add up to 8
                // degrees only fill the buffer, and later frames rotate.
                if (Mathf.Abs( _rotationAngleBuffer) > RotationTreshold)
                {
                    // Rotate camera
                    Rotate(rotationAngle * RotationSpeed, false);
                }
                else if (Mathf.Abs(_zoomMagnitudeBuffer) > ZoomThreshold)
                {
                    // Zoom camera
                    ZoomCamera(-deltaMagnitudeDiff);
                } else
                {
                    // Raise threshold
                    _rotationAngleBuffer += rotationAngle;
                    _zoomMagnitudeBuffer += deltaMagnitudeDiff;
                }
            }
            else
            {
                // Any touch count other than two resets both buffers, so each gesture decides its
                // mode afresh.
                _rotationAngleBuffer = 0;
                _zoomMagnitudeBuffer = 0;
            }
        }
        else
        {
            _rotationAngleBuffer = 0;
            _zoomMagnitudeBuffer = 0;
        }
    }

    private void SnapCameraRotation()
    {
        // Rounds the offset to the nearest multiple of 90: 100 gives diff 10 and turns -10; 60
        // gives 90 - 60 = 30; -60 gives -90 + 60 = -30, ending at -90.
        var diff = _cameraRotationOffset % 90;

        if (diff != 0)
        {
            if (diff > 45 || diff < -45)
            {
                diff = Mathf.Sign(diff) * 90 - diff;
            }
            else
            {
                diff = -diff;
            }

            _rotationSnapped = Rotate(diff, true);
        }
        else
        {
            _rotationSnapped = true;
        }
    }

   
    private void ZoomCamera(float deltaMagnitudeDiff)
    {
        // No pinch zoom while a tween runs.
        if (deltaMagnitudeDiff == 0 || _tweening)
        {
            return;
        }

        var lastZoom = _currentZoom;

        // Update zoom
        _currentZoom += deltaMagnitudeDiff * ZoomSpeed;
        _currentZoom = Mathf.Clamp(_currentZoom, 0f, MaxZoom);

        // Clamping can leave zoom unchanged at 0 or MaxZoom; then the camera doesn't move.
        if (_currentZoom != lastZoom)
        {
            SetCameraZoom(_currentZoom - lastZoom);
        }
    }

    private void SetCameraZoom(float zoomStep)
    {
        // Intersects the centre-of-view ray with the ground plane y = 0, where t = -origin.y /
        // direction.y.
        Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        float t = (0 - ray.origin.y) / ray.direction.y;
        Vector3 intersection = ray.GetPoint(t);
        Vector3 dir = transform.forward;
        // Forces a downward y of -0.7 onto the forward direction, so a positive step moves the
        // camera down and forward.
        dir.y = -0.7f;

        transform.position = transform.position + dir * zoomStep * ZoomStepSize;

        // Looks at the ground point found before the move, keeping the same point at screen
        // centre.
        transform.LookAt(intersection);
    }

    public float Zoom
    {
        get { return _currentZoom; }
    }

    public void Rotate()
    {
        // A quarter turn of -90 degrees, tweened.
        Rotate(-90, true);
    }

    public bool Rotate(float direction, bool tween = true)
    {
        // While the parent is still tweening the call does nothing and returns false.
        if (!LeanTween.isTweening(transform.parent.gameObject))
        {
            AdjustRotationOffset(direction);

            if (tween)
            {
                // Shares the zoom flag and its completion callback, so zoom input is also blocked
                // during a rotation tween.
                _tweening = true;
                // Pivots the parent around the ground point at screen centre, so the view turns
                // around what the player is looking at.
                LeanTween.rotateAround(transform.parent.gameObject, Vector3.up, direction, 0.5f)
                    .setPoint(GetCurrentWorldViewPosition())
                    .setEase(LeanTweenType.easeOutCubic)
                    .setOnComplete(OnTweenCameraZoomComplete);

                // The move arrows turn by the same angle about their local forward axis so they
                // match the view.
                LeanTween.rotateAroundLocal(MoveArrows.gameObject, Vector3.forward, direction, 0.5f)
                    .setEase(LeanTweenType.easeOutCubic);

                return true;
            }
            else
            {
                transform.parent.RotateAround(GetCurrentWorldViewPosition(), Vector3.up, direction);
                MoveArrows.transform.Rotate(Vector3.forward, direction);

                return true;
            }
        }

        return false;
    }

    private void AdjustRotationOffset(float direction)
    {
        // Wraps once per call: 330 + 90 gives 420, stored as 60.
        _cameraRotationOffset += direction;

        if (_cameraRotationOffset >= 360)
        {
            _cameraRotationOffset -= 360;
        }
        else if (_cameraRotationOffset <= -360)
        {
            _cameraRotationOffset += 360;
        }
    }

    private Vector3 GetCurrentWorldViewPosition()
    {
        // Same ground-plane intersection as SetCameraZoom, but through mainCamera.
        Ray ray = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        float t = (0 - ray.origin.y) / ray.direction.y;
        Vector3 intersection = ray.GetPoint(t);

        return intersection;
    }
}
