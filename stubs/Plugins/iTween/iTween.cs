// Stands in for the iTween tweening plug-in: each tween is an iTween component on its object, run in its
// Update over the tween's time (1 s unless given) and removed when done, as iTween does.
// ValueTo sends the value (of the type of "from") to the object's "onupdate" method every frame;
// PunchScale swings the scale by the amount and back; ShakeRotation shakes the rotation, dying away.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutExpo,
        easeInOutSine
    }

    private enum Kind
    {
        Value,
        PunchScale,
        ShakeRotation
    }

    private Kind _kind;
    private float _time = 1f;
    private float _passed;
    private EaseType _easeType = EaseType.easeOutExpo;
    private object _from;
    private float _fromValue;
    private float _toValue;
    private string _onUpdate;
    private Vector3 _amount;
    private Vector3 _original;
    private bool _done;

    public static Hashtable Hash(params object[] args)
    {
        var hashtable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }

        for (int i = 0; i < args.Length - 1; i += 2)
        {
            hashtable.Add(args[i], args[i + 1]);
        }

        return hashtable;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var tween = Launch(target, Kind.Value);
        tween._from = args["from"];
        // Only numbers work here, as Convert.ToSingle reads the value; iTween also tweens Vector2,
        // Vector3, Color and Rect values.
        tween._fromValue = Convert.ToSingle(args["from"]);
        tween._toValue = Convert.ToSingle(args["to"]);
        tween._onUpdate = args["onupdate"] as string;
        if (args.Contains("time"))
        {
            tween._time = Convert.ToSingle(args["time"]);
        }

        if (args.Contains("easetype"))
        {
            tween._easeType = args["easetype"] is EaseType
                ? (EaseType)args["easetype"]
                : (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString(), true);
        }
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        var tween = Launch(target, Kind.PunchScale);
        tween._amount = amount;
        tween._time = time;
        tween._original = target.transform.localScale;
    }

    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        var tween = Launch(target, Kind.ShakeRotation);
        tween._amount = amount;
        tween._time = time;
        tween._original = target.transform.localEulerAngles;
    }

    private static iTween Launch(GameObject target, Kind kind)
    {
        // Adds another component even when the object already runs a tween of the same kind, and
        // both then write every frame; iTween instead stops the conflicting tween.
        var tween = target.AddComponent<iTween>();
        tween._kind = kind;
        return tween;
    }

    private void Update()
    {
        if (_done)
        {
            return;
        }

        _passed += Time.deltaTime;
        float percentage = _time <= 0f ? 1f : Math.Min(1f, _passed / _time);
        switch (_kind)
        {
            case Kind.Value:
                SendValue(_fromValue + (_toValue - _fromValue) * Ease(percentage));
                break;
            case Kind.PunchScale:
                transform.localScale = new Vector3(
                    _original.x + Punch(_amount.x, percentage),
                    _original.y + Punch(_amount.y, percentage),
                    _original.z + Punch(_amount.z, percentage));
                break;
            case Kind.ShakeRotation:
                float diminishing = 1f - percentage;
                transform.localEulerAngles = percentage >= 1f
                    ? _original
                    : _original + new Vector3(
                        UnityEngine.Random.Range(-_amount.x * diminishing, _amount.x * diminishing),
                        UnityEngine.Random.Range(-_amount.y * diminishing, _amount.y * diminishing),
                        UnityEngine.Random.Range(-_amount.z * diminishing, _amount.z * diminishing));
                break;
        }

        if (percentage >= 1f)
        {
            _done = true;
            Destroy(this);
        }
    }

    private void SendValue(float value)
    {
        if (string.IsNullOrEmpty(_onUpdate))
        {
            return;
        }

        object sent = value;
        if (_from is int)
        {
            sent = (int)Math.Round(value);
        }
        else if (_from is double)
        {
            sent = (double)value;
        }

        gameObject.SendMessage(_onUpdate, sent, SendMessageOptions.DontRequireReceiver);
    }

    private float Ease(float t)
    {
        // Only easeInOutSine has its own curve here, while iTween knows many more ease types. A
        // name that this enum lacks makes Enum.Parse throw.
        switch (_easeType)
        {
            case EaseType.easeInOutSine:
                return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1));
            default:
                return t >= 1f ? 1f : (float)(1 - Math.Pow(2, -10 * t));
        }
    }

    private static float Punch(float amplitude, float value)
    {
        if (value <= 0f || value >= 1f)
        {
            return 0f;
        }

        const double period = 0.3;
        return (float)(amplitude * Math.Pow(2, -10 * value) * Math.Sin(value * (2 * Math.PI) / period));
    }
}
