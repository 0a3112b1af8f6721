/*
 * Flickers a Light by randomly nudging its range each frame within half to all of its starting
 * range.
 */
using UnityEngine;

public class CandleFlicker : MonoBehaviour {

    Light lightRef;

    float maxRange;
    float minRange;

    float inc;

    // Use this for initialization
    void Awake () {
        lightRef = GetComponent<Light>();
        maxRange = lightRef.range;
        minRange = maxRange * 0.5f;
        inc = (maxRange - minRange) * 0.1f;
    }
	
	// Update is called once per frame
	void Update () {
        float r = Random.value;

        // About a third of frames grow the range, a third shrink it and the rest leave it. With a
        // starting range of 10, the step is 0.5 and the range stays between 5 and 10.
        if(r >= 0.66f)
        {
            lightRef.range = Mathf.Min(maxRange, lightRef.range + inc);
        }
        else if(r >= 0.33f)
        {
            lightRef.range = Mathf.Max(minRange, lightRef.range - inc);
        }
	}
}
