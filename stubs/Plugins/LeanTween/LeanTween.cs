// Stands in for the LeanTween tweening plug-in: LeanTween.move/scale/rotate/value... start a tween that
// moves its value from where it is (or setFrom) to the target over its time, after its delay, in the
// player loop (driven by a hidden object's Update, as LeanTween does), then calls its onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every started tween in one static list, driven by the Update of a hidden ~LeanTween object
/// created with the first tween. Each frame, Update walks a copy of the list, marks tweens of
/// destroyed targets done without callbacks, and removes finished ones before calling their
/// onComplete, so tweens a callback starts wait for the next frame. cancel marks a target's tweens
/// done and drops them, calling onComplete only when asked; the value overloads carry their number
/// in a Vector3's x.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeOutSine,
    easeInElastic,
    easeOutElastic,
    easeOutBounce,
    punch
}

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    private static LeanTweenRunner _runner;

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var tween = Add(gameObject, LTDescr.Kind.Value, new Vector3(to, 0f, 0f), time);
        tween.SetStart(new Vector3(from, 0f, 0f));
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Move, to, time);
    }

    public static LTDescr move(GameObject gameObject, Vector3[] to, float time)
    {
        var tween = Add(gameObject, LTDescr.Kind.Spline, Vector3.zero, time);
        tween.Spline = new LTBezierPath(to);
        return tween;
    }

    public static LTDescr moveX(RectTransform rectTransform, float to, float time)
    {
        return Add(rectTransform.gameObject, LTDescr.Kind.AnchoredX, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveY(RectTransform rectTransform, float to, float time)
    {
        return Add(rectTransform.gameObject, LTDescr.Kind.AnchoredY, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time)
    {
        var tween = Add(gameObject, LTDescr.Kind.Spline, Vector3.zero, time);
        tween.Spline = new LTSpline(to);
        return tween;
    }

    public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time)
    {
        var tween = Add(gameObject, LTDescr.Kind.SplineLocal, Vector3.zero, time);
        tween.Spline = new LTSpline(to);
        return tween;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Scale, to, time);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.RotateLocal, to, time);
    }

    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var tween = Add(gameObject, LTDescr.Kind.RotateAround, new Vector3(add, 0f, 0f), time);
        tween.Axis = axis;
        return tween;
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var tween = Add(gameObject, LTDescr.Kind.RotateAroundLocal, new Vector3(add, 0f, 0f), time);
        tween.Axis = axis;
        return tween;
    }

    public static bool isTweening(GameObject gameObject)
    {
        return Tweens.Exists(each => !each.Done && each.Target == gameObject);
    }

    public static void cancel(GameObject gameObject)
    {
        cancel(gameObject, false);
    }

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        var cancelled = Tweens.FindAll(each => each.Target == gameObject);
        foreach (var tween in cancelled)
        {
            tween.Done = true;
        }

        Tweens.RemoveAll(each => each.Done);
        foreach (var tween in cancelled)
        {
            if (callOnComplete && tween.onComplete != null)
            {
                tween.onComplete();
            }
        }
    }

    public static void cancelAll(bool callComplete)
    {
        var cancelled = Tweens.ToArray();
        Tweens.Clear();
        foreach (var tween in cancelled)
        {
            tween.Done = true;
            if (callComplete && tween.onComplete != null)
            {
                tween.onComplete();
            }
        }
    }

    private static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, Vector3 to, float time)
    {
        if (gameObject == null)
        {
            throw new ArgumentNullException("gameObject");
        }

        if (_runner == null)
        {
            Tweens.Clear();
            var host = new GameObject("~LeanTween");
            _runner = host.AddComponent<LeanTweenRunner>();
        }

        var tween = new LTDescr(gameObject, kind, to, time);
        Tweens.Add(tween);
        return tween;
    }

    internal static void Update(float deltaTime)
    {
        foreach (var tween in Tweens.ToArray())
        {
            if (tween.Done)
            {
                continue;
            }

            if (tween.Target == null)
            {
                tween.Done = true;
                continue;
            }

            if (tween.Advance(deltaTime))
            {
                tween.Done = true;
                Tweens.Remove(tween);
                if (tween.onComplete != null)
                {
                    tween.onComplete();
                }
            }
        }

        Tweens.RemoveAll(each => each.Done);
    }
}

/// <summary>The hidden object whose Update drives the tweens.</summary>
internal class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Update(Time.deltaTime);
    }
}
