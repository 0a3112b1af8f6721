/*
 * Plays a named AudioController sound from this object one or more times, optionally changing how
 * far it carries. Awake applies the carry override and starts the first play. Update counts each
 * time the sound is no longer reported playing. It then either replays the sound through a
 * coroutine after loopDelay or, once the count is used up, restores the audio item and removes
 * this component.
 */
using UnityEngine;
using System.Collections;

public class StandaloneSound : MonoBehaviour {

    public string soundName;
    public bool overrideSoundCarryDist;
    public float newSoundCarryDist = 50f;
    public float loopDelay;
    public float volume = 1f;
    public int loopCount = 1;
    public bool infinite;

    /// <summary>
    /// Counts finished plays. With loopCount 3, the stops bring the count to 1, 2 and then 3, so
    /// the sound plays three times before the component ends.
    /// </summary>
    int currentCount;

    bool originalOverrideAudio;
    float originalMaxDist;
    float originalSpacialBlend;
    bool soundOverridden;

    /// <summary>
    /// Set while LoopDelay waits, so Update neither counts the same stop again nor starts a second
    /// coroutine.
    /// </summary>
    bool isDelaying;

    [Header("Tattletail Animation")]
    public TattletailAnimator ttAnimator;
    public TattletailAnimator.Macro macroToPlay;

    // Use this for initialization
    void Awake ()
    {
        // only set up and play the sound once the level has initialized
        if (GS.levelInitialized)
        {
            SetupSound();

            if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
                AudioController.Play(soundName, transform, volume, 0f, 0f);
        }
    }

    void Update()
    {
        if (isDelaying)
            return;

        if(!AudioController.IsPlaying(soundName))
        {
            currentCount++;

            if (infinite || currentCount < loopCount)
            {
                StartCoroutine(LoopDelay());
            }
            else
            {
                RestoreSound();
                Destroy(this);
            }
        }
    }

    IEnumerator LoopDelay()
    {
        isDelaying = true;

        yield return new WaitForSeconds(loopDelay);

        // A component disabled during the wait skips the replay but still clears isDelaying.
        if (enabled)
        {
            AudioController.Play(soundName, transform, volume, 0f, 0f);
            if (ttAnimator != null)
            {
                ttAnimator.PlayMacro(macroToPlay, null);
            }
        }

        isDelaying = false;
    }

    void SetupSound()
    {
        if (!overrideSoundCarryDist)
            return;

        AudioItem item = AudioController.GetAudioItem(soundName);
        // The three values overwritten below are captured first, and soundOverridden records that
        // there is something to undo.
        originalOverrideAudio = item.overrideAudioSourceSettings;
        originalMaxDist = item.audioSource_MaxDistance;
        originalSpacialBlend = item.spatialBlend;

        item.overrideAudioSourceSettings = true;
        item.audioSource_MaxDistance = newSoundCarryDist;
        item.spatialBlend = 1f;
        soundOverridden = true;
    }

    /// <summary>
    /// Undoes only an override that SetupSound made, and only once.
    /// </summary>
    void RestoreSound()
    {
        if (!soundOverridden)
            return;
        soundOverridden = false;

        AudioItem item = AudioController.GetAudioItem(soundName);
        item.overrideAudioSourceSettings = originalOverrideAudio;
        item.audioSource_MaxDistance = originalMaxDist;
        item.spatialBlend = originalSpacialBlend;
    }

    // An endless or cancelled sound gives the shared audio item back when it goes.
    void OnDestroy()
    {
        RestoreSound();
    }
}
