using UnityEngine;

/// <summary>
/// One egg hidden in the house; eggs[0] stands for "no egg".
/// </summary>
[System.Serializable]
public struct EggData
{
    public string debugName;

    public EggData(string debugName)
    {
        this.debugName = debugName;
    }
}

/// <summary>
/// GD: Game Data
/// Progress and settings, kept in PlayerPrefs so they last from one run to the next.
/// </summary>
public static class GD
{
    const string KEY_LEVEL = "currentLevel";
    const string KEY_SENSITIVITY = "mouseSensitivity";
    const string KEY_MOTION_BLUR = "motionBlur";
    const string KEY_AA = "AA";
    const string KEY_AO = "AO";
    const string KEY_VOLUMETRIC = "volumetric";
    const string KEY_BRIGHTNESS = "brightness";
    const string KEY_BRIGHTNESS_ADJUSTED = "brightnessAdjusted";
    const string KEY_PHONE = "phoneAnswered";

    public static LevelEnum currentLevel;

    public static EggData[] eggs = new EggData[]
    {
        new EggData("None"),
        new EggData("Kitchen"),
        new EggData("LivingRoom"),
        new EggData("Foyer"),
        new EggData("KidBedroom"),
        new EggData("Basement"),
        new EggData("BasementSteps"),
        new EggData("ParentsRoom"),
        new EggData("ChristmasTree"),
    };
    public static int currentEggsCollected;

    public static int minSensitivity = 1;
    public static int maxSensitivity = 10;
    public static int mouseSensitivity = 5;

    public static bool motionBlur = true;
    public static bool AA = true;
    public static bool AO = true;
    public static bool volumetric = true;

    /// <summary>
    /// Post exposure chosen on the brightness screen.
    /// </summary>
    public static float brightness;

    public static void Initialize()
    {
        currentLevel = (LevelEnum)PlayerPrefs.GetInt(KEY_LEVEL, (int)LevelEnum.None);
        mouseSensitivity = PlayerPrefs.GetInt(KEY_SENSITIVITY, 5);
        motionBlur = PlayerPrefs.GetInt(KEY_MOTION_BLUR, 1) == 1;
        AA = PlayerPrefs.GetInt(KEY_AA, 1) == 1;
        AO = PlayerPrefs.GetInt(KEY_AO, 1) == 1;
        volumetric = PlayerPrefs.GetInt(KEY_VOLUMETRIC, 1) == 1;
        brightness = PlayerPrefs.GetFloat(KEY_BRIGHTNESS, 0f);

        currentEggsCollected = 0;
        for (int i = 1; i < eggs.Length; i++)
        {
            if (HasCollectedEgg(i))
                currentEggsCollected++;
        }
    }

    public static void SaveCurrentLevel()
    {
        PlayerPrefs.SetInt(KEY_LEVEL, (int)currentLevel);
    }

    public static string GetEggName(int eggIndex)
    {
        return "egg_" + eggIndex;
    }

    public static bool HasCollectedEgg(int eggIndex)
    {
        return PlayerPrefs.GetInt(GetEggName(eggIndex), 0) == 1;
    }

    /// <summary>
    /// Saves the egg; the last one unlocks the achievement for every egg.
    /// </summary>
    public static void CollectEgg(int eggIndex)
    {
        if (HasCollectedEgg(eggIndex))
            return;

        PlayerPrefs.SetInt(GetEggName(eggIndex), 1);
        currentEggsCollected++;

        if (currentEggsCollected == eggs.Length - 1)
            Achievements.UnlockAchievement(Achievements.eggs);
    }

    public static void SaveSensitivity()
    {
        PlayerPrefs.SetInt(KEY_SENSITIVITY, mouseSensitivity);
    }

    public static void SaveMotionBlur()
    {
        PlayerPrefs.SetInt(KEY_MOTION_BLUR, motionBlur ? 1 : 0);
    }

    public static void SaveAA()
    {
        PlayerPrefs.SetInt(KEY_AA, AA ? 1 : 0);
    }

    public static void SaveAO()
    {
        PlayerPrefs.SetInt(KEY_AO, AO ? 1 : 0);
    }

    public static void SaveVolumetric()
    {
        PlayerPrefs.SetInt(KEY_VOLUMETRIC, volumetric ? 1 : 0);
    }

    /// <summary>
    /// Saves the exposure and marks the brightness as adjusted.
    /// </summary>
    public static void SaveBrightness()
    {
        PlayerPrefs.SetFloat(KEY_BRIGHTNESS, brightness);
        PlayerPrefs.SetInt(KEY_BRIGHTNESS_ADJUSTED, 1);
    }

    /// <summary>
    /// Clears only the "already adjusted" mark, so the screen shows again with the saved value.
    /// </summary>
    public static void UnsetBrightness()
    {
        PlayerPrefs.DeleteKey(KEY_BRIGHTNESS_ADJUSTED);
    }

    public static bool CheckHasAdjustedBrightness()
    {
        return PlayerPrefs.GetInt(KEY_BRIGHTNESS_ADJUSTED, 0) == 1;
    }

    public static bool HasAdjustedBrightnessKey()
    {
        return PlayerPrefs.HasKey(KEY_BRIGHTNESS);
    }

    public static bool HasAnsweredPhone()
    {
        return PlayerPrefs.GetInt(KEY_PHONE, 0) == 1;
    }

    public static void SetAndSavePhoneAnswer(bool answered)
    {
        PlayerPrefs.SetInt(KEY_PHONE, answered ? 1 : 0);
    }

    /// <summary>
    /// Wipes the progress: the level reached, the eggs and the phone call. Settings stay.
    /// </summary>
    public static void DeleteSave()
    {
        PlayerPrefs.DeleteKey(KEY_LEVEL);
        PlayerPrefs.DeleteKey(KEY_PHONE);
        for (int i = 1; i < eggs.Length; i++)
        {
            PlayerPrefs.DeleteKey(GetEggName(i));
        }

        currentLevel = LevelEnum.None;
        currentEggsCollected = 0;
    }
}
