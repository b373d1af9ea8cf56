// Stand-in for LeanTween (plug-in): a path of cubic Bezier curves, four points each (start, end handle,
// start handle, end), that LeanTween.move follows when given an array of points.
using System;
using UnityEngine;

public class LTBezierPath : LTSpline
{
    public LTBezierPath(params Vector3[] pts) : base(pts)
    {
    }

    internal override Vector3 Point(float ratio)
    {
        int curves = pts.Length / 4;
        float position = Math.Max(0f, Math.Min(1f, ratio)) * curves;
        int curve = Math.Min((int)Math.Floor(position), curves - 1);
        float t = position - curve;
        float s = 1f - t;
        Vector3 start = pts[curve * 4];
        Vector3 endHandle = pts[curve * 4 + 1];
        Vector3 startHandle = pts[curve * 4 + 2];
        Vector3 end = pts[curve * 4 + 3];
        return s * s * s * start + 3f * s * s * t * startHandle + 3f * s * t * t * endHandle + t * t * t * end;
    }
}
