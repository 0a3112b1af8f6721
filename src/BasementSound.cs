/*
 * Fades in a required AudioSource while GS.levelInitialized is true and mutes it otherwise, and
 * narrows or widens a low-pass filter it adds itself according to the player's height; Play and
 * Stop pass straight to the source.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BasementSound : MonoBehaviour {

    private AudioSource source;
    private AudioLowPassFilter filter;

	// Use this for initialization
	void Start () {
        source = gameObject.GetComponent<AudioSource>();
        source.volume = 0;
        filter = gameObject.AddComponent<AudioLowPassFilter>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (GS.levelInitialized)
        {
            // open the filter as you near the basement
            float t = Mathf.InverseLerp(1.25f, -1.25f, RM.fpsController.transform.position.y);

            // t is 0 at player y = 1.25 and 1 at y = -1.25, clamped, so the cutoff spans 3000 to
            // 22000 Hz; at y = 0, t = 0.5 gives 12500 Hz.
            filter.cutoffFrequency = Mathf.Lerp(3000f, 22000f, t);
            source.volume += 0.4f * Time.deltaTime;
            source.volume = Mathf.Min(source.volume, 1f);
        }
        else
        {
            source.volume = 0;
        }
    }

    public void Stop()
    {
        source.Stop();
    }

    public void Play()
    {
        source.Play();
    }
}
