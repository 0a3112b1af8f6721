/*
 * Maps finished levels and one-off events to Steam achievement identifiers and unlocks them
 * through Steamworks. UnlockAchievementForLevel picks the identifier for one of eight level values
 * and passes it to UnlockAchievement. UnlockAchievement checks that Steam is initialized, sets the
 * achievement, then calls StoreStats. Any failed step logs and returns without retrying.
 */
using UnityEngine;
using Steamworks;

public static class Achievements
{
    /// <summary>
    /// These identifiers are mutable public statics and must match the achievement names set up on
    /// Steam; reassigning one changes what every caller unlocks.
    /// </summary>
    public static string levelOne = "LEVEL_ONE_COMPLETE";
    public static string levelTwo = "LEVEL_TWO_COMPLETE";
    public static string levelThree = "LEVEL_THREE_COMPLETE";
    public static string levelFour = "LEVEL_FOUR_COMPLETE";
    public static string levelFive = "LEVEL_FIVE_COMPLETE";
    public static string levelSix = "LEVEL_SIX_COMPLETE";
    public static string levelSeven = "LEVEL_SEVEN_COMPLETE";
    public static string levelEight = "LEVEL_EIGHT_COMPLETE";
    public static string eggs = "EVERY_EGG";
    public static string phone = "PHONE";
    public static string parentsRoom = "PARENTS_ROOM";

    /// <summary>
    /// A level value with no matching case falls through the switch and unlocks nothing.
    /// </summary>
    public static void UnlockAchievementForLevel(LevelEnum level) {
        switch (level) {
            case LevelEnum._1_ANightToRemember:
                UnlockAchievement(levelOne);
                break;
            case LevelEnum._2_MinorMischief:
                UnlockAchievement(levelTwo);
                break;
            case LevelEnum._3_MamasBoy:
                UnlockAchievement(levelThree);
                break;
            case LevelEnum._4_FunnyGames:
                UnlockAchievement(levelFour);
                break;
            case LevelEnum._5_VideoHorrorSystem:
                UnlockAchievement(levelFive);
                break;
            case LevelEnum._6_TheParty:
                UnlockAchievement(levelSix);
                break;
            case LevelEnum._7_ThereSheIs:
                UnlockAchievement(levelSeven);
                break;
            case LevelEnum._8_Christmas:
                UnlockAchievement(levelEight);
                break;
        }
    }

    public static void UnlockAchievement(string achievementName) {
        // Without an initialized Steam client the unlock is dropped after a warning, not queued
        // for later.
        if (!SteamManager.Initialized) {
            Debug.LogWarning("Steamworks not initialized. Achievement not unlocked.");
            return;
        }

        // This is logged before the Steam call, so it appears even when setting the achievement
        // fails.
        Debug.Log("Achievement unlocked: " + achievementName);

        if (!SteamUserStats.SetAchievement(achievementName)) {
            Debug.LogError("Achievement failed to set!");
            return;
        }

        // StoreStats is only reached after SetAchievement succeeds.
        if (!SteamUserStats.StoreStats()) {
            Debug.LogError("Failed to store stats after achievement update!");
            return;
        }
    }
}
