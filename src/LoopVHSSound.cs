/*
 * StartLoop plays the seance song. On the first frame after that when the song is no longer
 * reported playing, Update starts the seance loop once. Disabling the component stops whichever of
 * the two is still playing.
 */
using UnityEngine;

public class LoopVHSSound : MonoBehaviour {

    bool isLooping;
    bool startedLoop;

    const string seanceSong = "music_seance";
    const string seanceLoop = "mama_seance_loop";

    private void Update()
    {
        if (!isLooping)
            return;

        if (!startedLoop && !AudioController.IsPlaying(seanceSong))
        {
            startedLoop = true;
            AudioController.Play(seanceLoop, transform);
        }
    }

    private void OnDisable()
    {
        if (AudioController.IsPlaying(seanceSong))
        {
            AudioController.Stop(seanceSong);
        }

        if (AudioController.IsPlaying(seanceLoop))
        {
            AudioController.Stop(seanceLoop);
        }
    }

    public void StartLoop()
    {
        isLooping = true;
        AudioController.Play(seanceSong, transform);
    }
}
