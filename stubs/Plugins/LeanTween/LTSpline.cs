// Stands in for LeanTween's LTSpline: a Catmull-Rom path through its points, the first and last of which
// only steer the ends (the path runs from the second point to the last but one).
using System;
using UnityEngine;

public class LTSpline
{
    public Vector3[] pts;

    public LTSpline(params Vector3[] pts)
    {
        if (pts == null || pts.Length < 4)
        {
            throw new ArgumentException("LeanTween - When passing values for a spline path, you must pass four or more values!");
        }

        this.pts = (Vector3[])pts.Clone();
    }

    internal virtual Vector3 Point(float ratio)
    {
        int sections = pts.Length - 3;
        float position = Math.Max(0f, Math.Min(1f, ratio)) * sections;
        int section = Math.Min((int)Math.Floor(position), sections - 1);
        float u = position - section;
        Vector3 a = pts[section];
        Vector3 b = pts[section + 1];
        Vector3 c = pts[section + 2];
        Vector3 d = pts[section + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
                       + (2f * a - 5f * b + 4f * c - d) * (u * u)
                       + (-a + c) * u
                       + 2f * b);
    }
}
