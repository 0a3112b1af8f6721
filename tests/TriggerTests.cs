/*
 * Checks how level triggers run their actions: by the player walking into them, by a manual call
 * with or without the checkpoint flag, and through a checkpoint that a level restart resumes from.
 * StairsRan checks every effect of the basement stairs trigger at once, and Heard waits for a
 * sound that may start after a delay.
 */
using UnityEngine;
using Xunit;

public class TriggerTests : TestWorld
{
    static bool StairsRan()
    {
        // The battery must be above 0.9 even though the tests first call SetLowBattery, so this
        // holds only once the trigger's actions have raised it.
        return InHouse("StairsLamp").activeSelf && Find<Light>("Light_BasementSteps").enabled && RM.tattletail.GetNeeds().GetBattery() > 0.9f
            && Find<HouseDoor>("BasementDoor").transform.localRotation != Quaternion.identity;
    }

    static bool Heard(string sound, float seconds)
    {
        // Checks once per frame and stops early as soon as the sound plays, for at most seconds ×
        // 60 frames.
        for (int i = 0; i < seconds * 60f && !AudioController.IsPlaying(sound); i++) Frames(1);
        return AudioController.IsPlaying(sound);
    }

    [Fact]
    public void WalkingIntoATriggerRunsItsActionsWhenItsConditionsHold()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Do("walkto BasementStairsTrigger");
        // Before the pet has been used and its battery lowered, the trigger's conditions fail, so
        // nothing runs and the trigger stays active.
        Assert.False(InHouse("StairsLamp").activeSelf);
        Assert.True(InHouse("BasementStairsTrigger").activeSelf);
        Do("walkto Pet", "press Interact", "wait 3");
        RM.tattletail.GetNeeds().SetLowBattery();
        Do("walkto BasementStairsTrigger");
        Assert.True(StairsRan());
        Assert.True(AudioController.IsPlaying("sting_scary") && AudioController.IsPlaying("music_sting_alert"));
        Assert.True(OnScreen("Stay close to the light"));
        // After it runs, the trigger is switched off, so it cannot fire again.
        Assert.False(InHouse("BasementStairsTrigger").activeSelf);
        Assert.True(Heard("tt_tired", 10f));
        Do("wait 6");
        Assert.False(OnScreen("Stay close to the light"));
    }

    [Fact]
    public void AManualRunFromACheckpointSkipsSoundsLinesAndHintsAndNeverRemovesTheTrigger()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Do("walkto Pet", "press Interact", "wait 3");
        RM.tattletail.GetNeeds().SetLowBattery();
        Find<Trigger>("BasementStairsTrigger").ManualTrigger(true);
        Assert.True(StairsRan());
        // Heard waits up to 5 seconds here to show that the tired sound never starts.
        Assert.False(AudioController.IsPlaying("sting_scary") || AudioController.IsPlaying("music_sting_alert") || Heard("tt_tired", 5f));
        Assert.False(OnScreen("Stay close to the light"));
        Trigger front = Find<Trigger>("FrontDoorTrigger");
        front.ManualTrigger();
        Do("wait 0.1");
        // A manual run without the checkpoint flag still keeps the object; only walking into it
        // removes it.
        Assert.NotNull(GameObject.Find("FrontDoorTrigger"));
        Do("walkto FrontDoorTrigger");
        Assert.Null(GameObject.Find("FrontDoorTrigger"));
    }

    [Fact]
    public void ReachingTheCheckpointStopsTheMusicAndSwitchesOffWhatItListsAndARestartResumesThere()
    {
        PlayLevel(LevelEnum._3_MamasBoy);
        // Jumpscares are turned off before the player sets up the basement.
        RM.mamaManager.ToggleJumpscares(false);
        Do(PetAndLight);
        Do("wait 3");
        // The music is started by hand so the test can show that reaching the checkpoint stops it.
        AudioController.PlayMusic("music_seance");
        Assert.False(Find<Light>("Light_BasementMainRoom").enabled);
        Do("walkto BasementAmbience");
        Assert.False(AudioController.IsPlaying("music_seance"));
        Assert.True(Find<Light>("Light_BasementMainRoom").enabled);
        Assert.False(InHouse("BasementJunk").activeSelf);
        Assert.True(StairsRan());
        Assert.False(InHouse("BasementStairsTrigger").activeSelf);

        // A restart resumes on the checkpoint's spawn, with the scene as the checkpoint left it.
        GameManager.OnLevelRestart();
        Do("wait 3");
        // The player is placed at the basement spawn, and the lights, junk and stairs stay as they
        // were when the checkpoint was reached.
        Assert.Equal(Find<PlayerSpawn>("PlayerSpawn_Basement").GetPosition(), RM.fpsController.transform.position);
        Assert.True(Find<Light>("Light_BasementMainRoom").enabled);
        Assert.False(InHouse("BasementJunk").activeSelf);
        Assert.True(StairsRan());
        Assert.False(InHouse("BasementStairsTrigger").activeSelf);
    }
}
