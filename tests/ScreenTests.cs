using UnityEngine;
using Xunit;

public class ScreenTests : TestWorld
{
    [Fact]
    public void BrightnessConfirmSavesTheExposureAndLoadsTheMenu()
    {
        Boot();
        Assert.True(OnScreen("Adjust the brightness"));
        Do("slider 0", "wait 0.1");
        var profile = Find<BrightnessAdjust>("BrightnessAdjust").profile;
        Assert.Equal(2.5f, profile.colorGrading.settings.basic.postExposure, 3);
        Do("slider 1", "click Confirm");
        Assert.True(OnScreen("LOADING"));
        Do("wait 4");
        Assert.True(OnScreen("New Game"));
        Assert.Equal(5.5f, PlayerPrefs.GetFloat("brightness"), 3);
    }

    [Fact]
    public void NewGameStartsTheFirstLevelWithItsFirstQuest()
    {
        PlayerPrefs.SetInt("brightnessAdjusted", 1);
        Boot();
        Do("wait 3");
        Assert.False(OnScreen("Continue"));
        Do("click New Game", "wait 6");
        Assert.Equal(LevelEnum._1_ANightToRemember, GD.currentLevel);
        Assert.True(OnScreen("Open your present"));
    }
}
