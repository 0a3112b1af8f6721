/*
 * Zeroes an AudioSource's volume at start, reuses or adds a low-pass filter, and opens that filter
 * as the player's height moves toward the side of y = 0 the source is on.
 */
using UnityEngine;

public class LocationSoundFilter : MonoBehaviour {

    AudioSource source;
    AudioLowPassFilter filter;

    bool downstairs;

    const float filterMin = 1800f;
    const float filterMax = 22000f;

	// Use this for initialization
	void Start ()
    {
        source = gameObject.GetComponent<AudioSource>();
        source.volume = 0;
        filter = GetComponent<AudioLowPassFilter>();

        if(filter == null)
            filter = gameObject.AddComponent<AudioLowPassFilter>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(GS.levelInitialized && RM.fpsController != null)
        {
            downstairs = this.transform.position.y < 0;

            float dir = 1;
            // dir flips the mapping. For a source below y = 0, t reaches 1 at player y = -1.25;
            // for one above, at y = 1.25. That gives cutoffs from 1800 Hz at t = 0 to 22000 Hz at
            // t = 1.
            dir = 1f * (downstairs ? 1 : -1);

            float t = Mathf.InverseLerp(1.25f * dir, -1.25f * dir, RM.fpsController.transform.position.y);

            filter.cutoffFrequency = Mathf.Lerp(filterMin, filterMax, t);
        }
	}
}
