/*
 * These tests cover how the house sounds and lights behave. Walking down the stairs lights the
 * steps and opens the basement door. Light fades call back once and refuse a second request while
 * busy. Songs hand over to their loops. Filters follow which floor the player is on. Standalone
 * and point sounds clean up after themselves, and candles switch and flicker. Played steps frame
 * by frame and records each new audio object it sees, so the tests can check counts and the order
 * in which sounds started.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HouseTests : TestWorld
{
    /// <summary>Lets time pass and lists the sounds that played, in the order they started.</summary>
    static List<string> Played(float seconds, params string[] sounds)
    {
        var seen = new HashSet<AudioObject>();
        var played = new List<string>();
        // Time advances 1/60 per frame, so 6 seconds is 360 frames. The set of seen objects stops
        // a long sound from being listed twice.
        for (float t = 0f; t < seconds; t += 1f / 60f)
        {
            Frames(1);
            foreach (string sound in sounds)
                foreach (AudioObject o in AudioController.GetPlayingAudioObjects(sound))
                    if (seen.Add(o)) played.Add(sound);
        }
        return played;
    }

    [Fact]
    public void GoingDownTheStairsSwitchesOnTheStepsLightAndOpensTheBasementDoor()
    {
        Carry();
        Light steps = Find<Light>("Light_BasementSteps");
        Assert.False(steps.enabled);
        Do("walkto BasementAmbience");
        Assert.True(steps.enabled);
        // On the stairs the basement door is open at 90 degrees, while the parents' door stays
        // closed and the pentagram light stays off.
        Assert.Equal(90f, GameObject.Find("BasementDoor").transform.localEulerAngles.y, 1);
        Assert.Equal(0f, GameObject.Find("ParentsDoor").transform.localEulerAngles.y, 1);
        Assert.False(Find<Light>("Light_Pentagram").enabled);
    }

    [Fact]
    public void LightsFadeOutAndBackWithTheirSoundsCallBackOnceAndRefuseASecondRequest()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        LightsController lights = RM.lightsController;
        Light foyer = Find<Light>("Light_Foyer");
        int outs = 0, ons = 0;
        lights.RequestLightsOut(() => outs++);
        // A lights-on request during a lights-out fade is refused with a message and its callback
        // never runs, so ons never reaches 10.
        lights.RequestLightsOn(() => ons += 10);
        Assert.Contains("Already messing with the lights", Output);
        Assert.True(AudioController.IsPlaying("flashlight_danger"));
        // The fade-out takes about 3 s and plays four die sounds. The callback runs once, when the
        // fade ends.
        Assert.Equal(4, Played(3.1f, "flashlight_die").Count);
        Assert.False(lights.AreLightsOn());
        Assert.False(foyer.enabled);
        Assert.False(AudioController.IsPlaying("flashlight_danger"));
        Assert.Equal(1, outs);
        // When the lights are already out, a lights-out request calls back at once.
        lights.RequestLightsOut(() => outs++);
        Assert.Equal(2, outs);

        // Lights on enables the lights at once, but the danger sound and the callback only come
        // when the fade ends about 3 s later. The foyer ends at 1.5 and the pentagram light stays
        // off.
        lights.RequestLightsOn(() => ons++);
        Assert.True(lights.AreLightsOn());
        Assert.True(foyer.enabled);
        Do("wait 1");
        Assert.True(AudioController.IsPlaying("flashlight_danger"));
        Do("wait 2.1");
        Assert.Equal(1, ons);
        Assert.Equal(1.5f, foyer.intensity);
        Assert.False(Find<Light>("Light_Pentagram").enabled);
        Assert.False(AudioController.IsPlaying("flashlight_danger"));
    }

    [Fact]
    public void SeanceSongHandsOverToItsLoopAndItsWhispersCarryFarUntilCancelled()
    {
        Carry(LevelEnum._4_FunnyGames);
        Assert.Contains("music_seance", Played(3f, "music_seance"));
        Do("wait 22");
        Transform whispers = GameObject.Find("SeanceWhispers").transform;
        bool Whispering(float seconds)
        {
            bool heard = false;
            // The whispers count as heard whenever an AudioObject is a child of SeanceWhispers on
            // any frame in the window.
            for (int i = 0; i < seconds * 60f; i++, Frames(1)) heard |= whispers.GetComponentInChildren<AudioObject>() != null;
            return heard;
        }
        Assert.True(Whispering(6f));
        Assert.Equal(50f, AudioController.GetAudioItem("seance_whispers").audioSource_MaxDistance);
        // The loop starts only after the song, and the whispers reach 50 units.
        Assert.Equal(new[] { "music_seance", "mama_seance_loop" }, Played(12f, "music_seance", "mama_seance_loop"));
        Do("wait 16");
        // Sixteen seconds later the whispers have stopped while the loop keeps playing.
        Assert.False(Whispering(6f));
        Assert.True(AudioController.IsPlaying("mama_seance_loop"));
    }

    [Fact]
    public void StandaloneSoundPlaysItsCountWithItsCarryDistanceThenRestoresIt()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        AudioItem bark = AudioController.GetAudioItem("tt_bark");
        var go = new GameObject("Bark");
        // The object is inactive while the fields are set, so the component reads them when the
        // object is activated.
        go.SetActive(false);
        StandaloneSound sound = go.AddComponent<StandaloneSound>();
        sound.soundName = "tt_bark";
        sound.loopCount = 2;
        sound.loopDelay = 1f;
        sound.overrideSoundCarryDist = true;
        sound.newSoundCarryDist = 30f;
        go.SetActive(true);
        // The playing bark carries the 30-unit override. Two plays in 6 s match loopCount 2 with a
        // 1 s gap.
        Assert.Equal(30f, AudioController.GetPlayingAudioObjects("tt_bark")[0].primaryAudioSource.maxDistance);
        Assert.Equal(2, Played(6f, "tt_bark").Count);
        // The component destroys itself when done, so Unity's == null check is true. The item's
        // override is cleared and its maximum distance is back at 500.
        Assert.True(sound == null);
        Assert.False(bark.overrideAudioSourceSettings);
        Assert.Equal(500f, bark.audioSource_MaxDistance);

        // One made before the level is up plays nothing and so has nothing to restore.
        GS.levelInitialized = false;
        StandaloneSound early = new GameObject("EarlyBark").AddComponent<StandaloneSound>();
        early.soundName = "tt_bark";
        early.overrideSoundCarryDist = true;
        GS.levelInitialized = true;
        Frames(1);
        Assert.True(early == null);
        Assert.Equal(500f, bark.audioSource_MaxDistance);
    }

    [Fact]
    public void ConversationTakesTurnsFiltersOpenDownstairsCompanionFollowsVolumeAndPointClipsGo()
    {
        Carry(LevelEnum._6_TheParty);
        Do("wait 2", "walkto ParentsDoor");
        // In the first 6 s the parents' voices take turns: mom, dad, mom.
        Assert.Equal(new[] { "convo_mom", "convo_dad", "convo_mom" }, Played(6f, "convo_mom", "convo_dad"));

        AudioLowPassFilter radio = Find<AudioLowPassFilter>("Radio"), basement = Find<AudioLowPassFilter>("BasementAmbience"),
            basementRadio = Find<AudioLowPassFilter>("BasementRadio");
        // Upstairs the radio is unfiltered at 22000 while the basement sources are muffled. At the
        // bottom of the stairs the filters swap, and the basement radio plays at full volume.
        Assert.Equal(new[] { 22000f, 3000f, 1800f }, new[] { radio.cutoffFrequency, basement.cutoffFrequency, basementRadio.cutoffFrequency });
        Do("walkto BasementAmbience");
        Assert.Equal(new[] { 1800f, 22000f, 22000f }, new[] { radio.cutoffFrequency, basement.cutoffFrequency, basementRadio.cutoffFrequency });
        Assert.Equal(1f, Find<AudioSource>("BasementRadio").volume);

        // The global volume reaches the radio's AudioSource one frame later.
        AudioController.SetGlobalVolume(0.25f);
        Frames(1);
        Assert.Equal(0.25f, Find<AudioSource>("Radio").volume);

        // 500 samples at 1000 Hz make a half-second clip. The source is fully 3D at the given
        // point, still playing at 0.4 s and destroyed by 0.6 s.
        AudioClip clip = AudioClip.Create("drip", 500, 1, 1000, false);
        AudioSource drip = TorvaBexAudioClipUtil.PlayClipAtPoint(clip, new Vector3(1f, 2f, 3f));
        Assert.Equal(new Vector3(1f, 2f, 3f), drip.transform.position);
        Assert.Equal(1f, drip.spatialBlend);
        Do("wait 0.4");
        Assert.True(drip.isPlaying);
        Do("wait 0.2");
        Assert.True(drip == null);
        // A null clip gives back null instead of a source.
        Assert.Null(TorvaBexAudioClipUtil.PlayClipAtPoint(null, Vector3.zero));
    }

    [Fact]
    public void CandlesSwitchGlowAndFlameAndFlickerBetweenHalfAndAllOfTheirRange()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Candle lit = Find<Candle>("Candle1"), pentagram = Find<Candle>("PentagramCandle");
        Assert.True(lit.flameParticles.isPlaying);
        Assert.Equal(Color.white, lit.candleRenderer.materials[0].GetColor("_EmissionColor"));
        Assert.False(pentagram.flameParticles.isPlaying);
        Assert.Equal(Color.black, pentagram.candleRenderer.materials[0].GetColor("_EmissionColor"));
        // SetCandle turns the flame particles and the white or black emission on or off together.
        pentagram.SetCandle(true);
        lit.SetCandle(false);
        Assert.True(pentagram.flameParticles.isPlaying);
        Assert.Equal(Color.white, pentagram.candleRenderer.materials[0].GetColor("_EmissionColor"));
        Assert.False(lit.flameParticles.isPlaying);
        Assert.Equal(Color.black, lit.candleRenderer.materials[0].GetColor("_EmissionColor"));

        Light glow = Find<Light>("SeanceLight");
        // The starting minimum and maximum sit outside the expected range, so the first sample
        // replaces both. Across 600 frames the light's range must reach both 1 and 2.
        float low = 2f, high = 0f;
        for (int i = 0; i < 600; i++, Frames(1))
        {
            low = Mathf.Min(low, glow.range);
            high = Mathf.Max(high, glow.range);
        }
        Assert.Equal(1f, low, 3);
        Assert.Equal(2f, high, 3);
    }
}
