/*
 * These tests play the commercial in level five and drive it with scripted steps, then check the
 * director's animation state, which camera is active, the text on screen, the music, the
 * achievements and the move to level six. One test steps through the director's shots and text
 * cards by key. One lets a shot button run the whole commercial to its end. One shows that the
 * commercial's console commands exist only while it runs. OpenConsole holds both developer keys
 * and then presses Tab before running its lines, the same order the console tests use to open the
 * console.
 */
using Steamworks;
using UnityEngine;
using Xunit;

public class CommercialTests : TestWorld
{
    /// <summary>
    /// Every console command in these tests goes through here, so the key chord has to come before
    /// the typed lines in the same call.
    /// </summary>
    static void OpenConsole(params string[] lines)
    {
        Do("press BackQuote+Equals", "press Tab");
        Do(lines);
    }

    [Fact]
    public void DirectorKeysStepShotsAndTextCardsAndTheCameraFollowsTheAxis()
    {
        PlayLevel(LevelEnum._5_VideoHorrorSystem);
        CommercialDirector director = Find<CommercialDirector>("DirectorTool");
        GameObject handheld = director.handheldCamera;
        // The first shot is "1". D moves forward and wraps from "2" back to "0", and the A then W
        // pair must land on "2" again.
        Assert.Equal("1", director.anim.playing);
        Do("press D");
        Assert.Equal("2", director.anim.playing);
        Do("press D");
        Assert.Equal("0", director.anim.playing);
        Do("press A", "press W");
        Assert.Equal("2", director.anim.playing);

        // S switches from the handheld camera to the text camera, and the cards below are only
        // visible while it is active.
        Do("press S");
        Assert.False(handheld.activeSelf);
        Assert.True(director.textCamera.activeSelf);
        // Two card steps followed by 1.1 s are not enough to clear "Talks", but by 1.6 s the next
        // card is showing, so a card change takes longer than 1.1 s.
        Do("press D", "wait 0.5", "press D", "wait 0.6");
        Assert.False(OnScreen("Talks"));
        Do("wait 0.5");
        Assert.True(OnScreen("Order yours today"));
        // comm_text rewrites a card. Stepping forward, forward again and back shows that the typed
        // text stays on that card.
        OpenConsole("type comm_text \"Buy one now\"", "press D", "wait 1.1");
        Assert.True(OnScreen("Buy one now"));
        Do("press D", "wait 1.1");
        Assert.True(OnScreen("Your new best friend"));
        Do("press A", "wait 1.1");
        Assert.True(OnScreen("Buy one now"));

        Do("press S");
        float x = handheld.transform.position.x;
        // One second of full Horizontal input moves the handheld camera one unit along x, checked
        // to one decimal place.
        Do("axis Horizontal 1 1");
        Assert.Equal(x + 1f, handheld.transform.position.x, 1);
        // With userControl off the same input leaves the camera at x + 1, and its Animator stays
        // enabled.
        handheld.GetComponent<CommercialCam>().userControl = false;
        Do("axis Horizontal 1 1");
        Assert.Equal(x + 1f, handheld.transform.position.x, 1);
        Assert.True(handheld.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void AShotButtonStartsTheCommercialWhoseMusicDrivesLightsAndGlitchesUntilLevelSix()
    {
        PlayLevel(LevelEnum._5_VideoHorrorSystem);
        var director = Find<CommercialDirectorPlayable>("CommercialDirector");
        Light key = director.lights[0];
        Assert.False(key.enabled);
        // A single click starts the commercial. After half a second the close-up is playing, the
        // key light is on at intensity 1, ambient light is 2.5 and bubbles are playing.
        Do("click CAM1", "wait 0.5");
        Assert.Equal("CloseUp", director.anim.playing);
        Assert.True(key.enabled);
        Assert.Equal(1f, key.intensity, 1);
        Assert.Equal(2.5f, RenderSettings.ambientIntensity, 1);
        Assert.True(director.bubbleParticles.isPlaying);
        // The music object is captured now so that its pitch can be read later in the commercial.
        AudioObject music = AudioController.GetPlayingAudioObjects("music_commercial")[0];
        Do("click CAM2");
        Assert.Equal("Gift", director.anim.playing);

        // The gift shot's activeBefore object is still shown 11 s after the CAM2 click but is gone
        // by 11.6 s, when activeAfter shows and the button text turns red.
        GameObject closed = director.shots[1].activeBefore;
        Do("wait 11");
        Assert.True(closed.activeSelf);
        Do("wait 0.6");
        Assert.False(closed.activeSelf);
        Assert.True(director.shots[1].activeAfter.activeSelf);
        Assert.Equal(Color.red, director.shots[1].camButton.GetComponentInChildren<UnityEngine.UI.Text>().color);
        Do("wait 8");
        // Around 19 s into the gift shot the music pitch reads 0.99 to three decimals.
        Assert.Equal(0.99f, music.pitch, 3);
        Do("wait 5.5");
        Assert.False(key.enabled);
        // The achievement must not unlock before the key light goes out. It unlocks within the
        // next 7 s, and 4 s after that level six has loaded.
        Assert.Empty(SteamUserStats.achievements);
        Do("wait 7");
        Assert.Equal(new[] { "LEVEL_FIVE_COMPLETE" }, SteamUserStats.achievements);
        Do("wait 4");
        Assert.Equal(LevelEnum._6_TheParty, GD.currentLevel);
        Assert.True(OnScreen("Open your present"));
    }

    [Fact]
    public void EscapeGoesToTheMenuAndSkipcommercialSkipsOnlyWhileTheCommercialRuns()
    {
        PlayLevel(LevelEnum._5_VideoHorrorSystem);
        // Escape leaves the level for the menu, and there neither of the commercial's commands is
        // recognised.
        Do("press Escape", "wait 1");
        Assert.True(OnScreen("New Game"));
        OpenConsole("type skipcommercial");
        Assert.True(OnScreen("Unknown command: skipcommercial"));
        Do("type comm_text x");
        Assert.True(OnScreen("Unknown command: comm_text"));
        // skipcommercial only works once the commercial scene has been loaded by name, and within
        // 5 s it gives the same ending as playing the commercial through.
        Do("type scene commercial", "wait 4");
        OpenConsole("type skipcommercial", "wait 5");
        Assert.Equal(new[] { "LEVEL_FIVE_COMPLETE" }, SteamUserStats.achievements);
        Assert.Equal(LevelEnum._6_TheParty, GD.currentLevel);
        Assert.True(OnScreen("Open your present"));
    }
}
