/*
 * Plays an audio clip on a new temporary GameObject, which is destroyed once its source stops
 * playing. PlayClipAtPoint wraps PlayClip and makes the source fully 3D at a world position. Both
 * return the source, or null when the clip is null.
 */
using System.Collections;
using UnityEngine;

public static class TorvaBexAudioClipUtil
{
    public static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 point, float pitch = 1, bool looping = false, float volume = 1) {
        var audio = PlayClip(clip, pitch, looping, volume);
        if (audio != null) {
            // Fully 3D, so the sound comes from the point.
            audio.spatialBlend = 1f;
            audio.transform.position = point;
        }
        return audio;
    }

    public static AudioSource PlayClip(AudioClip clip, float pitch = 1, bool looping = false, float volume = 1, float delay = 0) {
        if (clip == null) {
            return null;
        }

        var go = new GameObject("Audio");

        var source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.pitch = pitch;
        source.volume = volume;
        source.loop = looping;

        // Mathf.Approximately counts a near-zero delay as zero, so the clip plays immediately.
        if (!Mathf.Approximately(delay, 0)) {
            source.PlayDelayed(delay);
        }
        else {
            source.Play();
        }

        var helper = go.AddComponent<EmptyMonobehaviour>();
        // The coroutine runs on a helper component of the same object. A looping clip never stops
        // on its own, so its object stays until the caller stops or destroys it.
        helper.StartCoroutine(Co_DestroyWhenStopped(source));

        return source;
    }

    static IEnumerator Co_DestroyWhenStopped(AudioSource source) {
        while (source.isPlaying) {
            yield return null;
        }

        Object.Destroy(source.gameObject);
    }
}
