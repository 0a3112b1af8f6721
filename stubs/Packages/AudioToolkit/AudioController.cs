// Small working replacement for the audio toolkit package (AudioController, AudioItem,
// AudioObject, SingletonMonoBehaviour), which no registry serves. A list of named items, each
// with a clip; Play makes an AudioObject with a playing AudioSource that removes itself when done.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    /// <summary>The live instance, or null.</summary>
    public static T DoesInstanceExist()
    {
        if (_instance == null) _instance = FindObjectOfType<T>();
        return _instance == null ? null : _instance;
    }

    protected virtual void Awake()
    {
        _instance = this as T;
    }
}

[Serializable]
public class AudioItem
{
    public string Name;
    public AudioClip clip;
    public float Volume = 1f;
    public bool Loop;
    public bool overrideAudioSourceSettings;
    public float audioSource_MaxDistance = 500f;
    public float spatialBlend = 1f;
}

public class AudioObject : MonoBehaviour
{
    public AudioItem audioItem;
    public float volume = 1f;
    private AudioSource _source;
    private float _fadeOutTime;
    private float _fadeTimer;

    public AudioSource primaryAudioSource { get { return _source; } }

    public float pitch { get { return _source.pitch; } set { _source.pitch = value; } }

    /// <summary>Seconds left at the current pitch.</summary>
    public float timeUntilEnd { get { return (audioItem.clip.length - _source.time) / Mathf.Max(_source.pitch, 0.001f); } }

    internal void Setup(AudioItem item, float volumeScale, float delay, float startTime)
    {
        audioItem = item;
        volume = item.Volume * volumeScale;
        _source = gameObject.AddComponent<AudioSource>();
        _source.clip = item.clip;
        _source.loop = item.Loop;
        if (item.overrideAudioSourceSettings)
        {
            _source.maxDistance = item.audioSource_MaxDistance;
            _source.spatialBlend = item.spatialBlend;
        }
        UpdateVolume();
        _source.PlayDelayed(delay);
        _source.time = startTime;
    }

    public bool IsPlaying()
    {
        return _source != null && _source.isPlaying;
    }

    public void Stop(float fadeOut = 0f)
    {
        if (fadeOut <= 0f) Destroy(gameObject);
        else if (_fadeOutTime <= 0f) _fadeOutTime = fadeOut;
    }

    void UpdateVolume()
    {
        float fade = _fadeOutTime > 0f ? 1f - _fadeTimer / _fadeOutTime : 1f;
        _source.volume = AudioController.muted ? 0f : volume * AudioController.GetGlobalVolume() * fade;
    }

    void Update()
    {
        if (_fadeOutTime > 0f)
        {
            _fadeTimer += Time.unscaledDeltaTime;
            if (_fadeTimer >= _fadeOutTime) Destroy(gameObject);
        }
        UpdateVolume();
        if (!_source.isPlaying) Destroy(gameObject);
    }
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    public List<AudioItem> items = new List<AudioItem>();
    internal static bool muted;
    static float globalVolume = 1f;
    static AudioObject music;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        muted = false;
        globalVolume = 1f;
    }

    public static AudioItem GetAudioItem(string name)
    {
        AudioController c = DoesInstanceExist();
        if (c != null)
            foreach (AudioItem item in c.items)
                if (item.Name == name) return item;
        return null;
    }

    public static AudioObject Play(string name) { return Play(name, null, 1f); }

    public static AudioObject Play(string name, Vector3 worldPosition, Transform parentObj = null)
    {
        AudioObject obj = Play(name, parentObj, 1f);
        if (obj != null) obj.transform.position = worldPosition;
        return obj;
    }

    /// <summary>Plays at the parent and follows it; an unknown name warns and plays nothing.</summary>
    public static AudioObject Play(string name, Transform parentObj, float volume = 1f, float delay = 0f, float startTime = 0f)
    {
        AudioItem item = GetAudioItem(name);
        if (item == null)
        {
            Debug.LogWarning("Audio item not found: " + name);
            return null;
        }
        var go = new GameObject("AudioObject:" + name);
        go.transform.SetParent(parentObj != null ? parentObj : DoesInstanceExist().transform, false);
        AudioObject obj = go.AddComponent<AudioObject>();
        obj.Setup(item, volume, delay, startTime);
        return obj;
    }

    /// <summary>
    /// includePausedAudio is ignored in this stub, which has no pausing and returns only objects
    /// whose source is playing; the toolkit's own version also returns paused objects when it is
    /// true.
    /// </summary>
    public static List<AudioObject> GetPlayingAudioObjects(string name, bool includePausedAudio = false)
    {
        var found = new List<AudioObject>();
        foreach (AudioObject o in FindObjectsOfType<AudioObject>())
            if (o.audioItem.Name == name && o.IsPlaying()) found.Add(o);
        return found;
    }

    public static bool IsPlaying(string name) { return GetPlayingAudioObjects(name).Count > 0; }

    public static void Stop(string name, float fadeOut = 0f)
    {
        foreach (AudioObject o in GetPlayingAudioObjects(name)) o.Stop(fadeOut);
    }

    /// <summary>One music channel: new music replaces the old.</summary>
    public static AudioObject PlayMusic(string name, float volume = 1f, float delay = 0f, float startTime = 0f)
    {
        StopMusic();
        return music = Play(name, null, volume, delay, startTime);
    }

    public static void StopMusic(float fadeOut = 0f)
    {
        if (music != null) music.Stop(fadeOut);
        music = null;
    }

    public static void MuteSound(bool mute) { muted = mute; }

    public static void SetGlobalVolume(float volume) { globalVolume = volume; }

    public static float GetGlobalVolume() { return globalVolume; }
}
