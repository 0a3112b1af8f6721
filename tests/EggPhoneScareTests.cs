/*
 * These tests cover the collectable eggs, the phone call and the knock scares. Eggs are checked
 * for colour, for counting once, for being saved, for appearing in the right levels and for the
 * achievement given by the last one. The phone must wait for the final quest, ring for a limited
 * time, play its call when answered and never ring again. The knocking tests count sounds through
 * Plays, which records every distinct playing audio object frame by frame, so a sound still
 * playing across many frames counts once.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EggPhoneScareTests : TestWorld
{
    /// <summary>
    /// Appends feeding the pet to the PetAndLight steps. The phone tests use this sequence to reach
    /// the point where the phone may ring.
    /// </summary>
    static readonly string[] ToBedtime = PetAndLight.Concat(new[] { "wait 3", "walkto FoodBag", "press Interact", "wait 3" }).ToArray();

    /// <summary>How many times the sound starts in the given seconds.</summary>
    static int Plays(string sound, float seconds)
    {
        // Audio objects are collected in a set, so one play that lasts many frames is counted
        // once. The loop assumes 60 frames per second, so 10 seconds means 600 frames.
        var seen = new HashSet<AudioObject>();
        for (int i = 0; i < seconds * 60f; i++)
        {
            Frames(1);
            seen.UnionWith(AudioController.GetPlayingAudioObjects(sound));
        }
        return seen.Count;
    }

    static string EggColour(GameObject spawner)
    {
        // The name of an instanced material carries its source material's name as a prefix, which
        // is why the tests use Contains rather than Equals.
        return spawner.GetComponentInChildren<Interactable>().GetComponentInChildren<Renderer>().material.name;
    }

    [Fact]
    public void AnEggSpawnsUntilCollectedAndTheMenuCountsIt()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Assert.Contains("giftegg", EggColour(GameObject.Find("EggSpawner")));
        Do("walkto EggSpawner", "press Interact");
        // Collecting the egg removes its Interactable from the spawner.
        Assert.Null(GameObject.Find("EggSpawner").GetComponentInChildren<Interactable>());
        Do("press BackQuote+Equals", "press Tab", "type scene menu", "wait 5");
        // The menu's egg counter shows the collected egg. When the level is replayed the spawner
        // stays empty, so the collection is saved.
        Assert.True(OnScreen("[ 1 / 8 ]"));
        GameManager.PlayLevel(LevelEnum._1_ANightToRemember);
        Do("wait 5");
        Assert.True(OnScreen("Open your present"));
        Assert.Null(GameObject.Find("EggSpawner").GetComponentInChildren<Interactable>());
    }

    [Fact]
    public void EveryEggIsFoundByPlayingTheLevelsAndTheLastUnlocksTheAchievement()
    {
        // The party's hide and seek leaves the living room's and the foyer's eggs.
        Carry(LevelEnum._6_TheParty);
        // Jumpscares are turned off so that the long walk and the 20 s wait cannot be cut short.
        RM.mamaManager.ToggleJumpscares(false);
        Do("wait 3", "walkto ParentsDoor", "wait 20", "walkto HideEgg", "press Interact", "walkto HideEggB", "press Interact");
        Assert.True(GD.HasCollectedEgg(2) && GD.HasCollectedEgg(3));
        // The tree's egg waits for Christmas; the others are in every level.
        GameManager.PlayLevel(LevelEnum._8_Christmas);
        Do("wait 5");
        // A manual spawner starts no waves, so walking to all six eggs is not interrupted.
        RM.mamaManager.MakeSpawnerManual();
        foreach (string egg in new[] { "EggSpawner", "ChristmasTreeEgg", "KidBedroomEgg", "ParentsRoomEgg", "BasementStepsEgg", "BasementEgg" })
            Do("walkto " + egg, "press Interact");
        // The two party eggs plus the six collected here give the full 8.
        Assert.Equal(8, GD.currentEggsCollected);
        Assert.Contains("EVERY_EGG", Steamworks.SteamUserStats.achievements);
    }

    [Fact]
    public void EggsComeInSeveralColoursAndCountOnceAndTheLastUnlocksTheAchievement()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        var colours = new HashSet<string>();
        // Eight fresh spawners are made. If every egg always got the same material the set would
        // hold one name, so it must hold more than one.
        for (int i = 0; i < 8; i++)
            colours.Add(EggColour(new GameObject("Spawner").AddComponent<PropSpawner>().gameObject));
        Assert.True(colours.Count > 1);
        // Collecting the same index twice must count once.
        GD.CollectEgg(2);
        GD.CollectEgg(2);
        Assert.Equal(1, GD.currentEggsCollected);
        for (int i = 1; i < GD.eggs.Length; i++) GD.CollectEgg(i);
        Assert.Contains("EVERY_EGG", Steamworks.SteamUserStats.achievements);
        // The count must survive Initialize, so collection does not depend only on memory.
        GD.Initialize();
        Assert.Equal(8, GD.currentEggsCollected);
    }

    [Fact]
    public void ThePhoneRingsOnceTheFinalQuestIsOnAndAnsweringPlaysTheCallAndIsSaved()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Do(ToBedtime);
        // After ToBedtime, walking up to the phone finds it already ringing, and the title card
        // follows 1.5 s later.
        Do("walkto Phone");
        Assert.True(AudioController.IsPlaying("phone_ring_loop"));
        Assert.True(OnScreen("[Answer]"));
        Do("wait 1.5");
        Assert.True(OnScreen("Don't Answer The Phone"));
        Do("press Interact", "wait 0.5");
        Assert.False(AudioController.IsPlaying("phone_ring_loop"));
        Assert.True(AudioController.IsPlaying("mama_idle"));
        Assert.False(OnScreen("[Answer]"));
        // Answering is saved to PlayerPrefs. That saved value is what makes a later RequestRing
        // stay silent, as the next test shows.
        Assert.Equal(1, PlayerPrefs.GetInt("phoneAnswered"));
        // The answered call plays its VHS glitch exactly once in ten seconds.
        Assert.Equal(1, Plays("vhs_glitch", 10f));
    }

    [Fact]
    public void ThePhoneWaitsForTheFinalQuestStopsAfterThirtySecondsAndNeverRingsOnceAnswered()
    {
        PlayLevel(LevelEnum._7_ThereSheIs);
        RM.mamaManager.ToggleJumpscares(false);
        // Before the final quest the phone is silent even with the player beside it.
        Do("walkto Phone");
        Assert.False(AudioController.IsPlaying("phone_ring_loop"));
        Do(ToBedtime);
        // Two seconds after arriving no title card has shown. The ring is heard by 28 s and has
        // stopped by 30.5 s, and after that the phone's Interactable is hidden.
        Do("walkto Phone", "wait 2");
        Assert.False(OnScreen("Don't Answer The Phone"));
        Do("wait 26");
        Assert.True(AudioController.IsPlaying("phone_ring_loop"));
        Do("wait 2.5");
        Assert.False(AudioController.IsPlaying("phone_ring_loop"));
        Assert.Equal(Interactable.State.Hidden, Find<Interactable>("Phone").currentState);
        SpookyPhone phone = Find<SpookyPhone>("Phone");
        // Calling the phone's methods directly skips waiting for a ring. The ending call plays
        // once in a second, while mama_idle, the sound of the answered ring in the earlier test,
        // does not play.
        phone.RequestRing();
        phone.OnAnswerPhone();
        Assert.True(Plays("phone_ending", 1f) == 1 && !AudioController.IsPlaying("mama_idle"));
        Assert.Contains("PHONE", Steamworks.SteamUserStats.achievements);
        // After an answer, RequestRing never starts the ring loop again.
        phone.RequestRing();
        Assert.False(AudioController.IsPlaying("phone_ring_loop"));
    }

    [Fact]
    public void KnockingWithTheLightsOnMayGetAnAnswerAndInTheDarkTheEnemyKills()
    {
        PlayLevel(LevelEnum._6_TheParty);
        Do("walkto ParentsDoor");
        int knocks = 0;
        // The loop knocks until the yawn is heard and stops at 100 knocks. The range 2 to 99 shows
        // that the first knock is never answered but some later knock always is.
        while (!AudioController.IsPlaying("mom_yawn") && knocks < 100)
        {
            Do("press Interact", "wait 0.1");
            knocks++;
        }
        Assert.InRange(knocks, 2, 99);
        Assert.Equal(Quaternion.identity, Find<HouseDoor>("ParentsDoor").transform.localRotation);
        Do(PetAndLight);
        // With the pet and the light in hand, 8.5 s at the door is enough for the lights to go
        // out.
        Do("wait 3", "walkto ParentsDoor", "wait 8.5");
        Assert.False(RM.lightsController.AreLightsOn());
        Do("press Interact");
        // In the dark the knock opens the door. ParentsRoomMama shows for under half a second, and
        // the jumpscare and achievement follow 2.2 s later.
        Assert.NotEqual(Quaternion.identity, Find<HouseDoor>("ParentsDoor").transform.localRotation);
        Assert.NotNull(GameObject.Find("ParentsRoomMama"));
        Do("wait 0.5");
        Assert.Null(GameObject.Find("ParentsRoomMama"));
        Do("wait 2.2");
        Assert.Contains("PARENTS_ROOM", Steamworks.SteamUserStats.achievements);
        Assert.True(Find<JumpscareManager>("Jumpscare").holder.activeSelf);
        Do("wait 5");
        Assert.True(OnScreen("Find your friend"));
    }

    [Fact]
    public void TheFrontDoorKnocksTwentyTwoTimesInAll()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Do("walkto FrontDoorTrigger");
        Find<FrontDoorScare>("FrontDoor").Trigger();
        // Ninety seconds must hold all 22 knocks, each a separate audio object.
        Assert.Equal(22, Plays("loudknock", 90f));
    }
}
