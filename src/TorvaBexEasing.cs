using UnityEngine;

public static class TorvaBexEasing
{
    /// <summary>
    /// Exponential ease-out from start to end as t goes from 0 to 1.
    /// </summary>
    public static float EaseOutExpo(float start, float end, float t)
    {
        if (t >= 1f)
            return end;
        return (end - start) * (1f - Mathf.Pow(2f, -10f * t)) + start;
    }
}
