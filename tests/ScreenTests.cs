/*
 * Drives the game's menu screens through text commands and checks what is shown, what is saved in
 * PlayerPrefs and what GD holds in memory. Menu and NextRun set up each run: Menu saves the
 * progress a test needs and then boots, while NextRun starts a second run in the same test that
 * keeps only what was saved. Tests read the screen through Shows and OnScreen, find scene objects
 * by name, and use Printed to keep just the output of one command.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : TestWorld
{
    static bool Shows(string text) { return Screen().Contains(text); }

    /// <summary>Starts at the menu with the brightness set and this progress saved.</summary>
    static void Menu(LevelEnum level = LevelEnum.None, int egg = 0)
    {
        // Marking brightness as adjusted makes the boot skip the brightness screen, as the second
        // run of the brightness test shows.
        PlayerPrefs.SetInt("brightnessAdjusted", 1);
        if (level != LevelEnum.None) PlayerPrefs.SetInt("currentLevel", (int)level);
        // An egg number of zero or less saves no egg.
        if (egg > 0) PlayerPrefs.SetInt(GD.GetEggName(egg), 1);
        Boot();
    }

    /// <summary>A later run: a new world and what the game holds in memory back to its defaults; the saved data stays.</summary>
    static void NextRun()
    {
        // The engine is reset before GD's fields are set back and PlayerPrefs is reloaded, and
        // only then does Boot run, so the new run sees only what was saved.
        EngineLoop.Reset();
        GD.mouseSensitivity = 5;
        GD.motionBlur = GD.AA = GD.AO = GD.volumetric = true;
        GD.currentLevel = LevelEnum.None;
        PlayerPrefs.Reload();
        Boot();
    }

    [Fact]
    public void BrightnessConfirmSavesTheExposureAndLoadsTheMenu()
    {
        Boot();
        Assert.True(OnScreen("Adjust the brightness"));
        Assert.Equal(0.5f, Find<Slider>("BrightnessSlider").value);
        Do("slider 0", "wait 0.1");
        var profile = Find<BrightnessAdjust>("BrightnessAdjust").profile;
        // The values asserted here and below fit a linear map from the slider's 0..1 to an
        // exposure of 2.5..5.5: slider 0 gives 2.5 and slider 1 gives 5.5.
        Assert.Equal(2.5f, profile.colorGrading.settings.basic.postExposure, 3);
        Do("slider 1", "click Confirm");
        Assert.True(OnScreen("LOADING"));
        Do("wait 4");
        Assert.True(OnScreen("New Game"));
        Assert.Equal(5.5f, PlayerPrefs.GetFloat("brightness"), 3);

        NextRun();
        Assert.False(OnScreen("Adjust the brightness"));
        Do("wait 3");
        Assert.True(OnScreen("New Game"));
    }

    [Fact]
    public void NewGameStartsTheFirstLevelWithItsFirstQuest()
    {
        Menu();
        Do("wait 3");
        // With no saved level there is no Continue and no egg counter.
        Assert.False(OnScreen("Continue"));
        Assert.False(OnScreen("EGGS"));
        Do("click New Game", "wait 6");
        Assert.Equal(LevelEnum._1_ANightToRemember, GD.currentLevel);
        Assert.True(OnScreen("Open your present"));
    }

    [Fact]
    public void ContinueNamesTheSavedLevelAndResumesItAndTheEggCounterFadesIn()
    {
        Menu(LevelEnum._3_MamasBoy, 4);
        CanvasGroup eggs = Find<MainMenu>("MainMenu").eggGroup;
        // The counter starts fully transparent, is partly visible 0.5 seconds in, and is fully
        // shown by 2 seconds.
        Assert.Equal(0f, eggs.alpha);
        Do("wait 0.5");
        Assert.InRange(eggs.alpha, 0.1f, 0.9f);
        Do("wait 1.5");
        Assert.True(eggs.alpha >= 1f);
        // Only egg 4 is saved, so the counter reads one of eight.
        Assert.True(Shows("EGGS COLLECTED\n[ 1 / 8 ]"));
        Assert.True(Shows("Continue: Mama's Boy"));
        Do("wait 1", "click Continue", "wait 6");
        Assert.Equal(LevelEnum._3_MamasBoy, GD.currentLevel);
        Assert.True(OnScreen("Open your present"));
    }

    [Fact]
    public void OptionsStepWrapToggleAndAreReadBackOnTheNextRun()
    {
        PlayerPrefs.SetInt("mouseSensitivity", 9);
        Menu();
        Do("wait 3", "click Options");
        Assert.True(Shows("Mouse Sensitivity: 9"));
        Do("click Mouse Sensitivity");
        Assert.True(Shows("Mouse Sensitivity: 10"));
        Do("click Mouse Sensitivity");
        // Sensitivity wraps from 10 back to 1 instead of going to 11.
        Assert.True(Shows("Mouse Sensitivity: 1"));
        // Volumetric Lighting is clicked twice, so it ends On, while the other three end Off.
        Do("click Motion Blur", "click Anti-Aliasing", "click Ambient Occlusion", "click Volumetric Lighting", "click Volumetric Lighting");

        NextRun();
        Do("wait 3", "click Options");
        foreach (string s in new[] { "Mouse Sensitivity: 1", "Motion Blur: Off", "Anti-Aliasing: Off", "Ambient Occlusion: Off", "Volumetric Lighting: On" })
            Assert.True(Shows(s), s);
        Do("click Mouse Sensitivity");
        Assert.True(Shows("Mouse Sensitivity: 2"));
    }

    [Fact]
    public void WipeDataClearsTheProgressAfterItsConfirmationAndAdjustBrightnessShowsTheSavedExposure()
    {
        PlayerPrefs.SetFloat("brightness", 4.6f);
        PlayerPrefs.SetInt("mouseSensitivity", 7);
        PlayerPrefs.SetInt("phoneAnswered", 1);
        Menu(LevelEnum._2_MinorMischief, 1);
        Do("wait 3", "click Options", "click Wipe Data");
        Assert.True(OnScreen("Wipe all progress?"));
        Assert.Equal(LevelEnum._2_MinorMischief, GD.currentLevel);
        // Wiping waits for this second confirmation; until then the saved level is still in
        // memory.
        Do("click Confirm Wipe");
        Assert.False(OnScreen("EGGS"));
        Do("wait 1.1");
        Assert.True(Shows("EGGS COLLECTED\n[ 0 / 8 ]"));
        Assert.Equal(LevelEnum.None, GD.currentLevel);
        Assert.False(GD.HasCollectedEgg(1) || GD.HasAnsweredPhone());
        // Progress is cleared, but the mouse sensitivity setting is kept.
        Assert.Equal(7, PlayerPrefs.GetInt("mouseSensitivity"));
        Do("click Back");
        Assert.False(OnScreen("Continue"));

        Do("click Options", "click Adjust Brightness", "wait 5");
        Assert.True(OnScreen("Adjust the brightness"));
        // With the linear map above, the saved exposure 4.6 reads back as 2.5 + 3 × 0.7, so the
        // slider shows 0.7.
        Assert.Equal(0.7f, Find<Slider>("BrightnessSlider").value, 3);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Menu();
        // The editor flag is set before Quit is clicked, and the test expects a quit request to be
        // recorded.
        Application.isEditor = true;
        Do("wait 3", "click Quit");
        Assert.True(EngineLoop.QuitRequested);
    }

    /// <summary>What one Player command printed.</summary>
    string Printed(string line)
    {
        // Output only grows, so everything past its length before the command is what that command
        // printed.
        int start = Output.Length;
        Do(line);
        return Output.Substring(start);
    }

    [Fact]
    public void LookShowsLightsDoorsMaterialsDrawnShellsAndSounds()
    {
        Carry();
        Assert.Contains("sound radio_music, volume 1.00 at Radio", Printed("look"));
        Assert.Contains("drawn: 8 meshes of PetFur", Printed("look CarriedPet"));
        Assert.Contains("light off", Printed("look Light_BasementSteps"));
        Do("walkto BasementAmbience");
        // The door has turned and the basement light is on only after the player walks to
        // BasementAmbience.
        Assert.Contains("BasementDoor: active, rotation (-0.00, 90.00, 0.00)", Printed("look BasementDoor"));
        Assert.Contains("light on, intensity 1.50", Printed("look Light_BasementSteps"));
        string candle = Printed("look Candle1");
        Assert.Contains("materials CandleWax (Instance) _EmissionColor RGBA(1.000, 1.000, 1.000, 1.000)", candle);
        Assert.Contains("Flame: particles playing", candle);
        Assert.Contains("No object named: Nothing", Printed("look Nothing"));
    }

    [Fact]
    public void AHandlerThatThrowsIsLoggedAndThePlayerGoesOn()
    {
        Menu();
        // Confirm is clicked 3.9 seconds after the brightness screen opens, and the test expects
        // the NullReferenceException this raises to be written to Output.
        Do("wait 3", "click Options", "click Adjust Brightness", "wait 3.9", "click Confirm");
        Assert.Contains("Exception: System.NullReferenceException", Output);
        // The player still runs commands after the exception, and Confirm is still on the screen.
        Assert.Contains("[screen] Confirm", Printed("screen"));
    }
}
