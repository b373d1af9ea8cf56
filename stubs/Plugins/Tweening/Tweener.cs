// Stands in for the easing helper "Tweener" (Robert Penner's easing equations) that the game calls as
// Tweener.CubicEaseOut(t, b, c, d): the value at time t of a change from b by c over the duration d.
public static class Tweener
{
    public static double CubicEaseOut(double t, double b, double c, double d)
    {
        t = t / d - 1;
        return c * (t * t * t + 1) + b;
    }

    public static double BackEaseOut(double t, double b, double c, double d)
    {
        const double s = 1.70158;
        t = t / d - 1;
        return c * (t * t * ((s + 1) * t + s) + 1) + b;
    }
}
