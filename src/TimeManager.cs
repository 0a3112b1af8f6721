/*
 * Sets Unity's global time scale, which also scales Time.deltaTime.
 */
using UnityEngine;

public class TimeManager
{
    public static void SetTimeScale(float newTimeScale) {
        Time.timeScale = newTimeScale;
    }
}
