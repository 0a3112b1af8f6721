using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the listed clips in turn with a short random delay, and starts over after the last.
/// </summary>
public class TattleConvo : MonoBehaviour {

    public string baseName = "convo_";
    public List<string> audioClips = new List<string>();

    /// <summary>
    /// Starting at -1 makes the first Update play index 0.
    /// </summary>
    int currentIndex = -1;

    float delayMin = 0.25f;
    float delayMax = 0.75f;

    private void Update()
    {
        if (!SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            return;

        // A clip still in its delay counts as playing, so only a finished one moves the talk on.
        if(currentIndex < 0 || !AudioController.IsPlaying(baseName + audioClips[currentIndex]))
        {
            AdvanceConvo();
        }
    }

    void AdvanceConvo()
    {
        currentIndex++;

        // An empty list would fail on the index here.
        if (currentIndex >= audioClips.Count)
            currentIndex = 0;

        AudioController.Play(baseName + audioClips[currentIndex], transform, 1f, Random.Range(delayMin, delayMax), 0f);
    }
}
