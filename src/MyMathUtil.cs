using UnityEngine;

/// <summary>
/// Small geometry helpers for the battlefield plane (x right, y up; z is ignored).
/// </summary>
public static class MyMathUtil
{
    /// <summary>
    /// True when turning from v1 to v2 the short way goes clockwise, i.e. v2 lies to the right of
    /// v1. Parallel vectors are not clockwise.
    /// </summary>
    public static bool IsVectorClockwise(Vector3 v1, Vector3 v2)
    {
        return v1.x * v2.y - v1.y * v2.x < 0f;
    }

    /// <summary>
    /// True when value lies between a and b, ends included, whichever of the two is larger.
    /// </summary>
    public static bool IsBetween(float value, float a, float b)
    {
        if (a > b)
        {
            float t = a;
            a = b;
            b = t;
        }
        return value >= a && value <= b;
    }
}
