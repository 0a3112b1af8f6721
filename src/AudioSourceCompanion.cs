/*
 * Ties a sibling AudioSource to AudioController's global volume: Start records the authored volume
 * and mutes the source. Update then sets the volume to global volume times that recorded value, or
 * to zero while no AudioController instance exists.
 */
using UnityEngine;

public class AudioSourceCompanion : MonoBehaviour {
    private AudioSource _source;
    private float startVolume;

    private void Start()
    {
        _source = GetComponent<AudioSource>();
        startVolume = _source.volume;
        _source.volume = 0;
    }

    private void Update()
    {
        if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
        {
            _source.volume = AudioController.GetGlobalVolume() * startVolume;
        }
        else
        {
            _source.volume = 0;
        }
    }
}
