/*
 * Follows the scene loader and the level flow. The loader replaces the loaded scenes with the
 * first one in its list and adds the rest. It refuses a second load while busy, dips gamma, holds
 * the loading screen for a fixed time, and then fades the volume back in. Finishing a level
 * unlocks its achievement and starts the next one, which Continue resumes from the menu. The last
 * level starts nothing, levels outside the flow are refused, the credits run their fade timeline,
 * and achievements stay locked without Steam.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

public class LevelFlowTests : TestWorld
{
    static void Menu()
    {
        // The brightness flag is set before booting, and four seconds are waited for the menu to
        // come up.
        PlayerPrefs.SetInt("brightnessAdjusted", 1);
        Boot();
        Do("wait 4");
    }

    [Fact]
    public void LoaderReplacesThenAddsScenesAndShowsTheLoadingScreenForTheMinimumTime()
    {
        Menu();
        SceneLoader loader = RM.loader;
        bool done = false, refused = true;
        loader.LoadScene(new List<string> { "Credits", "jumpscare" }, () => done = true);
        // This load arrives while the first is still running, so it is refused with an error. Its
        // callback never runs, which keeps refused true.
        loader.LoadScene(new List<string> { "menu" }, () => refused = false);
        Assert.Contains("Error: Already loading a scene", Output);
        Do("wait 0.3");
        Assert.Null(Object.FindObjectOfType<MainMenu>());
        Assert.NotNull(Object.FindObjectOfType<CreditsScript>());
        Assert.NotNull(Object.FindObjectOfType<JumpscareManager>());
        // During the switch gamma is above its resting 1.25, and a second later it is back at
        // 1.25.
        Assert.InRange(loader.vhs.gammaCorection, 1.26f, 2.9f);
        Do("wait 1");
        Assert.Equal(1.25f, loader.vhs.gammaCorection, 2);
        Do("wait 1.5");
        // At 2.8 seconds the loading screen is still up and the callback has not fired. By 3.2
        // seconds both have changed.
        Assert.True(OnScreen("LOADING") && !done);
        Do("wait 0.4");
        Assert.True(done && refused);
        Assert.False(OnScreen("LOADING"));
        // Right after loading, the global volume is partway through its fade, and it reaches 1 a
        // second later.
        Assert.InRange(AudioController.GetGlobalVolume(), 0.1f, 0.9f);
        Do("wait 1");
        Assert.Equal(1f, AudioController.GetGlobalVolume());
        Assert.False(loader.GetIsLoading());
    }

    [Fact]
    public void FinishingALevelUnlocksItsAchievementStartsTheNextAndContinueResumesIt()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Do(PetAndLight);
        Do("wait 3");
        // The route feeds the pet, then holds on the bed for 2.5 seconds to end level one.
        Do("walkto FoodBag", "press Interact", "wait 3", "walkto Bed", "hold Interact 2.5", "wait 6");
        Assert.Equal(new[] { "LEVEL_ONE_COMPLETE" }, SteamUserStats.achievements);
        Assert.Equal(LevelEnum._2_MinorMischief, GD.currentLevel);
        Assert.True(OnScreen("Open your present"));
        // The menu is reached through the console; Continue names the level stored on completion.
        Do("press BackQuote+Equals", "press Tab", "type scene menu", "wait 4");
        Assert.True(OnScreen("Continue: Minor Mischief"));
        Do("click Continue", "wait 6");
        Assert.Equal(LevelEnum._2_MinorMischief, GD.currentLevel);
        Assert.True(OnScreen("Open your present"));
    }

    [Fact]
    public void TheLastLevelStartsNoOtherAndALevelOutsideTheFlowIsRefused()
    {
        Menu();
        GD.currentLevel = LevelEnum._8_Christmas;
        // Completing the last level in the flow unlocks its achievement but starts no load.
        GameManager.CompleteLevel();
        Assert.False(RM.loader.GetIsLoading());
        GameManager.PlayLevel(LevelEnum.None);
        Assert.Contains("Error: Level not in the level flow: None", Output);
        // A level outside the flow is rejected before any load starts or any current level is
        // saved to prefs.
        Assert.False(RM.loader.GetIsLoading() || PlayerPrefs.HasKey("currentLevel"));
        Assert.Equal(new[] { "LEVEL_EIGHT_COMPLETE" }, SteamUserStats.achievements);
    }

    [Fact]
    public void CreditsFadeInWithMusicHoldFadeOutAndLoadTheMenu()
    {
        Menu();
        Do("press BackQuote+Equals", "press Tab", "type scene Credits", "wait 0.1");
        CanvasGroup cover = Find<CreditsScript>("Cover").canvas;
        // On the cover, a tenth of a second in it is nearly opaque and by 1.2 seconds it is clear
        // with music playing. It is still clear at 10.8 seconds and partway back at 11.4 seconds.
        // By 12.9 seconds the music has stopped and the menu is shown.
        Assert.True(cover.alpha > 0.9f);
        Do("wait 1.1");
        Assert.True(cover.alpha <= 0f);
        Assert.True(AudioController.IsPlaying("commercial_instrumental"));
        Do("wait 9.6");
        Assert.True(cover.alpha <= 0f);
        Do("wait 0.6");
        Assert.InRange(cover.alpha, 0.1f, 0.9f);
        Do("wait 1.5");
        Assert.False(AudioController.IsPlaying("commercial_instrumental"));
        Assert.True(OnScreen("New Game"));
    }

    [Fact]
    public void EachLevelUnlocksItsOwnAchievementAndNothingWithoutSteam()
    {
        foreach (LevelData level in Utils.GetLevelFlow().levels)
            Achievements.UnlockAchievementForLevel((LevelEnum)System.Enum.Parse(typeof(LevelEnum), level.name));
        // None maps to no achievement, so the list holds exactly the eight level entries in flow
        // order.
        Achievements.UnlockAchievementForLevel(LevelEnum.None);
        Assert.Equal(new[] { "LEVEL_ONE_COMPLETE", "LEVEL_TWO_COMPLETE", "LEVEL_THREE_COMPLETE", "LEVEL_FOUR_COMPLETE",
            "LEVEL_FIVE_COMPLETE", "LEVEL_SIX_COMPLETE", "LEVEL_SEVEN_COMPLETE", "LEVEL_EIGHT_COMPLETE" }, SteamUserStats.achievements);
        // Once Steam is marked uninitialised, neither a level unlock nor a named unlock adds an
        // entry; the count stays at 8 and a warning is logged.
        SteamManager.Initialized = false;
        Achievements.UnlockAchievementForLevel(LevelEnum._1_ANightToRemember);
        Achievements.UnlockAchievement(Achievements.phone);
        Assert.Equal(8, SteamUserStats.achievements.Count);
        Assert.Contains("Warning: Steamworks not initialized. Achievement not unlocked.", Output);
    }
}
