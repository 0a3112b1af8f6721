/*
 * Plays the quest order of several levels through scripted walks and timed waits. Quests start
 * after their delays and show on the HUD. A step may pick one of several registered quests of its
 * type or start them all, and a step that does not advance waits for the pet's boredom. A restart
 * resumes from the stored checkpoint. The sight, hide, seance and final jumpscare quests each run
 * their timed scene, checked against screen text, scene objects, lights, sounds and the enemy's
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class QuestTests : TestWorld
{
    static void Level(LevelEnum level)
    {
        PlayLevel(level);
        // Jumpscares are turned off so the enemy cannot end a run, and the two opening quests are
        // done before the checks start.
        RM.mamaManager.ToggleJumpscares(false);
        Do(PetAndLight);
        Do("wait 3");
    }

    /// <summary>Lets time pass until the text is on screen; false when it never comes.</summary>
    static bool WaitFor(string text, float seconds)
    {
        // The screen is polled in quarter-second waits until the text appears or the time runs
        // out. With 3 seconds that is at most 12 waits, and the result is a final check of the
        // screen.
        for (float t = 0f; t < seconds && !OnScreen(text); t += 0.25f) Do("wait 0.25");
        return OnScreen(text);
    }

    static int Barks(float seconds)
    {
        var seen = new HashSet<AudioObject>();
        // Distinct bark objects parented under the audio instance are counted, one check per 60
        // fps frame, so 12 seconds means 720 frames.
        for (int i = 0; i < seconds * 60f; i++)
        {
            Frames(1);
            foreach (AudioObject o in AudioController.GetPlayingAudioObjects("mama_bark"))
                if (o.transform.parent == AudioController.DoesInstanceExist().transform) seen.Add(o);
        }
        return seen.Count;
    }

    static float Shake()
    {
        float most = 0f;
        for (int i = 0; i < 60; i++)
        {
            Frames(1);
            // The shake is the largest distance of the camera's local position from (0, 1.6, 0)
            // over 60 frames.
            most = Mathf.Max(most, (RM.fpsController.cameraTransform.localPosition - new Vector3(0f, 1.6f, 0f)).magnitude);
        }
        return most;
    }

    [Fact]
    public void QuestsRunInOrderAfterTheirDelayAndTheHudShowsAndClearsThem()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Assert.True(OnScreen("Open your present"));
        Do("walkto Pet", "press Interact");
        Assert.False(OnScreen("Open your present"));
        // After the first of the level's quests is done, total completion reads 0.25.
        Assert.Equal(0.25f, RM.questOrder.GetTotalCompletionPercentage());
        Do("wait 0.9");
        Assert.False(OnScreen("Find a light"));
        Do("wait 0.2");
        // The next quest appears between 0.9 and 1.1 seconds after the last one is done.
        Assert.True(OnScreen("Find a light"));
        Do("walkto Flashlight", "press Interact", "wait 2.1");
        Assert.True(OnScreen("The pet is hungry"));
    }

    [Fact]
    public void AStepThatDoesNotAdvanceWaitsForThePetsBoredom()
    {
        Level(LevelEnum._8_Christmas);
        Do("walkto FoodBag", "press Interact", "wait 10");
        // For ten seconds after feeding no quest is active and no new hunger step appears. The
        // final quest comes only later, within 60 seconds.
        Assert.False(RM.questOrder.IsQuestActive());
        Assert.False(OnScreen("The pet is hungry"));
        Assert.True(WaitFor("Christmas morning", 60f));
        Assert.True(RM.questOrder.IsFinalQuestActive());
    }

    [Fact]
    public void AStepPicksFromThePoolOfItsTypeOrStartsThemAll()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        GameObject bag = InHouse("FoodBag");
        GameObject other = Object.Instantiate(bag, bag.transform.parent);
        other.name = "OtherBag";
        other.transform.localPosition = new Vector3(-4.5f, 0.9f, 9f);
        // The copied bag registers itself so the feeding steps can use it too.
        other.GetComponent<QuestBase>().RegisterSelf();
        List<QuestInfo> list = RM.questOrder.questList;
        // The step at index 2 now starts every feeding quest at once, and the inserted step after
        // it feeds again after a 2 second delay.
        list[2] = new QuestInfo { questType = QuestType.FEED_TATTLETAIL, advanceUponCompletion = true, activateAllQuestsOfType = true };
        list.Insert(3, new QuestInfo { questType = QuestType.FEED_TATTLETAIL, advanceUponCompletion = true, activationDelay = 2f });
        Do(PetAndLight);
        Do("wait 3");
        Assert.True(bag.activeSelf && other.activeSelf);
        Do("walkto FoodBag", "press Interact");
        // Completing one bag hides the other's interactable for now.
        Assert.Equal(Interactable.State.Hidden, other.GetComponent<Interactable>().currentState);
        // The alternative stays in the pool for the next step of its type; the done one leaves it.
        Do("wait 3");
        Assert.True(OnScreen("The pet is hungry"));
        Assert.False(bag.activeSelf);
        Do("walkto OtherBag", "press Interact", "wait 3");
        Assert.True(OnScreen("Bedtime"));
    }

    [Fact]
    public void ARestartResumesAfterTheStoredCheckpointOrStartsOver()
    {
        PlayLevel(LevelEnum._6_TheParty);
        // Restarting before any checkpoint brings back the first quest.
        GameManager.OnLevelRestart();
        Do("wait 3");
        Assert.True(OnScreen("Open your present"));
        Do(PetAndLight);
        Do("wait 3");
        Do("walkto ParentsDoor", "wait 3");
        GameManager.OnLevelRestart();
        Do("wait 1");
        // After the ParentsDoor checkpoint, a restart shows no quest for the first second and
        // "Find your friend" by 2.2 seconds. The player is on the bedroom spawn, with the scene
        // objects set as that checkpoint leaves them.
        Assert.False(OnScreen("Play hide and seek") || OnScreen("Find your friend"));
        Do("wait 1.2");
        Assert.True(OnScreen("Find your friend"));
        Assert.Equal(Find<PlayerSpawn>("PlayerSpawn_Bedroom").GetPosition(), RM.fpsController.transform.position);
        Assert.True(InHouse("ConvoSpeakers").activeSelf);
        Assert.False(InHouse("Friend").activeSelf);
        Assert.True(InHouse("HideEgg").activeSelf && InHouse("HideEggB").activeSelf);

        // A step that completes nothing and shows nothing hands on to the interactable below it.
        var chain = new GameObject("Chain");
        chain.AddComponent<Interactable>().actions.interactActions = new[] { InteractableActions.Actions.GroomTattletail };
        var step = new GameObject("Step");
        step.transform.SetParent(chain.transform);
        step.AddComponent<Interactable>().actions.interactActions = new[] { InteractableActions.Actions.CompleteQuest };
        // The parent holds only a grooming action, so AutoComplete must go on to the child's
        // CompleteQuest without logging an error.
        chain.AddComponent<QuestInteractable>().AutoComplete();
        Assert.DoesNotContain("Could not find valid interactable", Output);
    }

    [Fact]
    public void LookingAtTheStatueForItsTimeCompletesTheSightQuest()
    {
        Level(LevelEnum._3_MamasBoy);
        Do("walkto BasementAmbience", "wait 3", "walkto Phone", "walkto HallEndWall", "axis Horizontal 1 1.2", "face MamaStatue", "wait 1.5");
        // After 1.5 seconds of looking at the statue the quest is still running. The statue is
        // still there 3 seconds later and gone after one more, and "Bedtime" follows within 3
        // seconds.
        Assert.True(RM.questOrder.IsQuestActive());
        Do("wait 3");
        Assert.NotNull(GameObject.Find("MamaStatue"));
        Do("wait 1");
        Assert.Null(GameObject.Find("MamaStatue"));
        Assert.True(WaitFor("Bedtime", 3f));
    }

    [Fact]
    public void HidePlaysItsSceneAndBringsTheEnemyThenTheFriendChattersUntilFound()
    {
        Level(LevelEnum._6_TheParty);
        Do("walkto ParentsDoor", "wait 2.1");
        // The hide scene starts with the no-peeking line. Seven seconds later the lights are out
        // and the friend is hidden with the egg showing.
        Assert.True(AudioController.IsPlaying("tt_no_peeking"));
        Do("wait 7");
        Assert.False(RM.lightsController.AreLightsOn());
        Assert.False(InHouse("Friend").activeSelf);
        Assert.True(InHouse("HideEgg").activeSelf);
        Do("wait 8");
        // The enemy patrols during the hide, and she is inactive again once "Find your friend"
        // shows.
        Assert.Equal(MamaState.PATROL, RM.mamaManager.GetCurrentState());
        Assert.True(WaitFor("Find your friend", 10f));
        Assert.Equal(MamaState.INACTIVE, RM.mamaManager.GetCurrentState());
        bool chattered = false;
        for (int i = 0; i < 40 && !chattered; i++)
        {
            Do("wait 0.25");
            chattered = AudioController.IsPlaying("tt_hide_chatter");
        }
        Assert.True(chattered);
        // Finding the friend stops the hiding chatter at once and hides that interactable.
        Do("walkto HiddenFriend", "press Interact", "wait 0.1");
        Assert.False(AudioController.IsPlaying("tt_hide_chatter"));
        Assert.Equal(Interactable.State.Hidden, Find<Interactable>("HiddenFriend").currentState);
        Assert.True(WaitFor("Bedtime", 3f));
    }

    [Fact]
    public void TheSeanceStartsRestartsWithRisingShakeIsInterruptedAndEndsWithThePresents()
    {
        Level(LevelEnum._4_FunnyGames);
        Assert.True(AudioController.IsPlaying("music_seance"));
        // At 17.5 seconds the lights are off and the candle set is swapped for its hidden version,
        // followed by the keep-going quest.
        Do("wait 17.5");
        Assert.False(RM.lightsController.AreLightsOn());
        Assert.False(InHouse("CandleSet").activeSelf);
        Assert.True(WaitFor("Keep the seance going", 4f));
        Assert.True(InHouse("HiddenCandleSet").activeSelf);
        float low = Shake();
        // At least three barks come in 12 seconds. Twenty seconds later the shake is more than 1.5
        // times its first level.
        Assert.True(Barks(12f) >= 3);
        Do("wait 20");
        Assert.True(Shake() > low * 1.5f);
        Assert.True(WaitFor("Something is coming", 5f));
        Assert.True(InHouse("CandleSet").activeSelf);
        Assert.False(InHouse("HiddenCandleSet").activeSelf);
        Assert.True(WaitFor("Finish the seance", 8f));
        Assert.False(InHouse("Presents").activeSelf);
        // The presents appear 5.1 seconds after the finish step. By then the candle flames, the
        // seance light and the tape are all off.
        Do("wait 5.1");
        Assert.True(InHouse("Presents").activeSelf);
        Assert.False(Find<Candle>("Candle1").flameParticles.isPlaying || Find<Candle>("PentagramCandle").flameParticles.isPlaying);
        Assert.False(InHouse("SeanceLight").activeSelf);
        Assert.False(InHouse("VHSTape").activeSelf);
        Assert.True(WaitFor("Bedtime", 6f));
        // The house lights come back at the intensity they started with.
        Assert.Equal(new[] { 1.5f, 1.5f }, new[] { Find<Light>("Light_Foyer").intensity, Find<Light>("Light_BasementMainRoom").intensity });
    }

    [Fact]
    public void TheFinalQuestsJumpscareEndsInTheCreditsWithTheLastAchievement()
    {
        Level(LevelEnum._8_Christmas);
        Do("walkto FoodBag", "press Interact", "wait 1");
        // The next quest is forced to start so the final one does not wait for boredom.
        RM.questOrder.ActivateNextQuest();
        Do("wait 2.1");
        Assert.True(OnScreen("Christmas morning"));
        // The final scene locks input. By 3.9 seconds the TV's scary light is on and the foyer
        // light is off, and 3 seconds later the last achievement is unlocked and the credits show.
        Assert.False(GS.acceptInput);
        Do("wait 1.8");
        Assert.True(Find<QuestFinalJumpscare>("TV").scaryLight.enabled);
        Assert.False(Find<Light>("Light_Foyer").enabled);
        Do("wait 3");
        Assert.Contains("LEVEL_EIGHT_COMPLETE", Steamworks.SteamUserStats.achievements);
        Assert.True(OnScreen("THANKS FOR PLAYING"));
    }
}
