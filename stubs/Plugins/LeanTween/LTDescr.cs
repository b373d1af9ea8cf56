// Stands in for LeanTween's LTDescr, the tween that LeanTween's calls return and configure.
using System;
using UnityEngine;

public class LTDescr
{
    internal enum Kind
    {
        Value,
        Move,
        AnchoredX,
        AnchoredY,
        Spline,
        SplineLocal,
        Scale,
        RotateLocal,
        RotateAround,
        RotateAroundLocal
    }

    public Action onComplete;
    public LeanTweenType tweenType = LeanTweenType.linear;

    private readonly Kind _kind;
    private readonly Vector3 _to;
    private readonly float _time;
    private float _delay;
    private float _passed;
    private bool _started;
    private bool _hasFrom;
    private Vector3 _from;
    private Vector3 _point;
    private bool _orientToPath;
    private Vector3 _startLocalPosition;
    private Quaternion _startLocalRotation;
    private Action<float> _onUpdateFloat;
    private Action<Vector3> _onUpdateVector3;

    internal LTDescr(GameObject target, Kind kind, Vector3 to, float time)
    {
        Target = target;
        _kind = kind;
        _to = to;
        _time = time;
    }

    internal GameObject Target { get; private set; }
    internal bool Done { get; set; }
    internal LTSpline Spline { get; set; }
    internal Vector3 Axis { get; set; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        tweenType = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        _delay = delay;
        return this;
    }

    public LTDescr setFrom(Vector3 from)
    {
        SetStart(from);
        return this;
    }

    public LTDescr setPoint(Vector3 point)
    {
        _point = point;
        return this;
    }

    public LTDescr setOrientToPath(bool orientToPath)
    {
        _orientToPath = orientToPath;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        _onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateVector3(Action<Vector3> onUpdate)
    {
        _onUpdateVector3 = onUpdate;
        return this;
    }

    internal void SetStart(Vector3 from)
    {
        _from = from;
        _hasFrom = true;
    }

    /// <summary>Moves the tween on by the frame's time; true when it reached its end.</summary>
    internal bool Advance(float deltaTime)
    {
        if (_delay > 0f)
        {
            _delay -= deltaTime;
            if (_delay > 0f)
            {
                return false;
            }

            deltaTime = -_delay;
            _delay = 0f;
        }

        if (!_started)
        {
            Begin();
        }

        _passed += deltaTime;
        float ratio = _time <= 0f ? 1f : Math.Min(1f, _passed / _time);
        Apply(ratio);
        return ratio >= 1f;
    }

    private void Begin()
    {
        _started = true;
        Transform transform = Target.transform;
        _startLocalPosition = transform.localPosition;
        _startLocalRotation = transform.localRotation;
        if (_hasFrom)
        {
            return;
        }

        switch (_kind)
        {
            case Kind.Move:
                _from = transform.position;
                break;
            case Kind.AnchoredX:
                _from = new Vector3(((RectTransform)transform).anchoredPosition.x, 0f, 0f);
                break;
            case Kind.AnchoredY:
                _from = new Vector3(((RectTransform)transform).anchoredPosition.y, 0f, 0f);
                break;
            case Kind.Scale:
                _from = transform.localScale;
                break;
            case Kind.RotateLocal:
                _from = transform.localEulerAngles;
                break;
        }
    }

    private void Apply(float ratio)
    {
        Transform transform = Target.transform;
        Vector3 current;
        switch (_kind)
        {
            case Kind.Spline:
            case Kind.SplineLocal:
                current = Spline.Point(Ease(ratio));
                Vector3 before = transform.position;
                if (_kind == Kind.Spline)
                {
                    transform.position = current;
                }
                else
                {
                    transform.localPosition = current;
                }

                Vector3 after = transform.position;
                if (_orientToPath && after != before)
                {
                    // Faces along the move made since the last frame, so a first frame or a
                    // standstill keeps the old facing; LeanTween instead looks at a point a little
                    // further along the path.
                    transform.LookAt(after + (after - before));
                }

                break;
            case Kind.RotateLocal:
                current = Interpolate(_from, ClosestRotation(_from, _to), ratio);
                transform.localEulerAngles = current;
                break;
            case Kind.RotateAround:
            case Kind.RotateAroundLocal:
                current = Interpolate(Vector3.zero, _to, ratio);
                transform.localPosition = _startLocalPosition;
                transform.localRotation = _startLocalRotation;
                Vector3 axis = _kind == Kind.RotateAroundLocal ? transform.TransformDirection(Axis) : Axis;
                transform.RotateAround(transform.TransformPoint(_point), axis, current.x);
                break;
            default:
                current = Interpolate(_from, _to, ratio);
                SetValue(transform, current);
                break;
        }

        if (_onUpdateFloat != null)
        {
            _onUpdateFloat(current.x);
        }

        if (_onUpdateVector3 != null)
        {
            _onUpdateVector3(current);
        }
    }

    private void SetValue(Transform transform, Vector3 value)
    {
        switch (_kind)
        {
            case Kind.Move:
                transform.position = value;
                break;
            case Kind.AnchoredX:
                var rectX = (RectTransform)transform;
                rectX.anchoredPosition = new Vector2(value.x, rectX.anchoredPosition.y);
                break;
            case Kind.AnchoredY:
                var rectY = (RectTransform)transform;
                rectY.anchoredPosition = new Vector2(rectY.anchoredPosition.x, value.x);
                break;
            case Kind.Scale:
                transform.localScale = value;
                break;
        }
    }

    private Vector3 Interpolate(Vector3 from, Vector3 to, float ratio)
    {
        if (tweenType == LeanTweenType.punch)
        {
            // a punch swings out by the amount given as target and settles back where it started
            return from + to * Punch(ratio);
        }

        return from + (to - from) * Ease(ratio);
    }

    private static Vector3 ClosestRotation(Vector3 from, Vector3 to)
    {
        return new Vector3(ClosestAngle(from.x, to.x), ClosestAngle(from.y, to.y), ClosestAngle(from.z, to.z));
    }

    private static float ClosestAngle(float from, float to)
    {
        float difference = (to - from) % 360f;
        if (difference > 180f)
        {
            difference -= 360f;
        }
        else if (difference < -180f)
        {
            difference += 360f;
        }

        return from + difference;
    }

    /// <summary>
    /// Only the types listed have a curve here, and any other ease type moves at an even pace;
    /// LeanTween eases each of its types by its own formula.
    /// </summary>
    private float Ease(float t)
    {
        switch (tweenType)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                return 1f + (t - 1f) * (t - 1f) * (t - 1f);
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
            case LeanTweenType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInElastic:
                return 1f - ElasticOut(1f - t);
            case LeanTweenType.easeOutElastic:
                return ElasticOut(t);
            case LeanTweenType.easeOutBounce:
                return BounceOut(t);
            default:
                return t;
        }
    }

    private static float ElasticOut(float t)
    {
        if (t <= 0f || t >= 1f)
        {
            return t <= 0f ? 0f : 1f;
        }

        const double period = 0.3;
        return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * (2 * Math.PI) / period) + 1);
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }

        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }

        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }

        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    /// <summary>
    /// LeanTween reads a punch from its own fixed animation curve, not from this formula, so the
    /// values in between can differ from LeanTween's.
    /// </summary>
    private static float Punch(float t)
    {
        if (t >= 1f)
        {
            return 0f;
        }

        // a swing that peaks early and dies away to nothing at the end
        return (float)(Math.Sin(t * Math.PI * 4.5) * Math.Pow(1 - t, 2));
    }
}
