/*
 * These tests check the developer console and the scene command. Loading a second level must not
 * duplicate the shared managers. The console opens only when both developer keys are held. Typed
 * commands are parsed into typed arguments or rejected with a message. Screenshots are written to
 * persistentDataPath only in screenshot mode. Menu sets the brightnessAdjusted preference before
 * Boot and waits four seconds, so the tests that use it start from the main menu.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ConsoleTests : TestWorld
{
    /// <summary>
    /// Counts live objects of the type, which shows whether a level load created a second copy of a
    /// shared manager.
    /// </summary>
    static int Count<T>() where T : Object { return Object.FindObjectsOfType<T>().Length; }

    /// <summary>
    /// Lists the PNG files in persistentDataPath. The empty checks further down assume no
    /// screenshots are there when a test starts.
    /// </summary>
    static string[] Screenshots() { return Directory.GetFiles(Application.persistentDataPath, "*.png"); }

    static void Menu()
    {
        PlayerPrefs.SetInt("brightnessAdjusted", 1);
        Boot();
        Do("wait 4");
    }

    [Fact]
    public void LevelSetupMakesEachSharedPartOnceAndDeveloperToolsWork()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        // Level two is loaded on top of level one, so each count of 1 shows that the second setup
        // reused the existing shared parts.
        GameManager.PlayLevel(LevelEnum._2_MinorMischief);
        Do("wait 5");
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { Count<GameConsole>(), Count<AudioController>(), Count<FirstPersonController>(),
            Count<JumpscareManager>(), Count<SceneLoader>(), Count<MamaManager>() });

        Do("press BackQuote+Equals", "press Tab");
        Assert.True(GameConsole.GetIsConsoleOpen());
        Do("type help");
        Assert.True(OnScreen("screenshotmode - Toggle screenshot mode"));
        Do("type bogus");
        Assert.True(OnScreen("Unknown command: bogus"));
        Do("type screenshotmode on", "press Escape");
        Assert.False(GameConsole.GetIsConsoleOpen());
        // Two F5 presses must give two separate files, so each screenshot gets its own name, and
        // no name may contain a colon, which Windows does not allow in file names.
        Do("press F5", "press F5");
        Assert.Equal(2, Screenshots().Length);
        Assert.All(Screenshots(), file => Assert.DoesNotContain(":", Path.GetFileName(file)));
    }

    [Fact]
    public void DeveloperKeysWorkOnlyTogetherAndScreenshotsOnlyInScreenshotMode()
    {
        Menu();
        // Each developer key pressed alone, with Tab between them, must neither turn on developer
        // mode nor open the console.
        Do("press Tab", "press BackQuote", "press Tab", "press Equals", "press Tab");
        Assert.False(GS.developerMode || GameConsole.GetIsConsoleOpen());
        // With developer mode on but screenshot mode never enabled, and later explicitly off, F5
        // writes no file.
        Do("press BackQuote+Equals", "press F5");
        Assert.Empty(Screenshots());
        Do("press Tab", "type screenshotmode off", "press F5");
        Assert.Empty(Screenshots());
    }

    [Fact]
    public void ConsoleParsesWordsQuotesNumbersAndSwitchesAndReportsBadArguments()
    {
        Menu();
        string got = null;
        // The callback takes one string parameter, so typed text must become exactly one string
        // argument. The text after it is shown in the bad-arguments message.
        GameConsole.AddCallback("say", (string s) => got = s, "Say it.");
        Do("press BackQuote+Equals", "press Tab");
        // The command name matches regardless of case, and a quoted argument keeps its inner
        // double space.
        Do("type SAY \"two  words\"");
        Assert.Equal("two  words", got);
        Do("type say one two");
        Assert.True(OnScreen("Bad arguments for say: Say it."));
        // The backspace character deletes the x before the command runs, so the callback receives
        // "y".
        Do("type say yx\b");
        Assert.Equal("y", got);
        // Arguments are converted to the parameter's type. "3" becomes an int, while "three",
        // "abc" and "yes" are rejected, and screenshotmode accepts 1 as true.
        Do("type screenshotupscale 3");
        Assert.Equal(3, GS.screenshotUpscale);
        Do("type screenshotupscale three");
        Assert.True(OnScreen("Bad arguments for screenshotupscale"));
        Do("type timescale abc");
        Assert.True(OnScreen("Bad arguments for timescale"));
        Do("type screenshotmode 1");
        Assert.True(GS.screenshotMode);
        Do("type screenshotmode yes");
        Assert.True(OnScreen("Bad arguments for screenshotmode"));
        Do("type help me");
        Assert.True(OnScreen("Bad arguments for help"));
        // Removing the command as "Say" also removes "say", and the later "say z" never reaches
        // the callback, so got stays "y".
        GameConsole.RemoveCallback("Say");
        Do("type say z");
        Assert.True(OnScreen("Unknown command: say"));
        Assert.Equal("y", got);
    }

    [Fact]
    public void SceneCommandLoadsScenesByNameAndAnUnknownNameLeavesTheLoaderFree()
    {
        Menu();
        // An unknown scene name prints an error and must not leave the loader stuck in its loading
        // state.
        Do("press BackQuote+Equals", "press Tab", "type scene nowhere");
        Assert.Contains("Scene 'nowhere' couldn't be loaded", Output);
        Assert.False(RM.loader.GetIsLoading());
        // With an extra word the command must still end with the loader idle, no LOADING text and
        // the menu on screen.
        Do("type scene menu nowhere", "wait 1");
        Assert.False(RM.loader.GetIsLoading() || OnScreen("LOADING"));
        Assert.True(OnScreen("New Game"));
        // Loading the credits replaces the menu, so no MainMenu remains.
        Do("press BackQuote+Equals", "press Tab", "type scene Credits", "wait 1");
        Assert.True(OnScreen("THANKS FOR PLAYING"));
        Assert.Null(Object.FindObjectOfType<MainMenu>());
    }
}
