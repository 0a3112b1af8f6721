using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// GS: Game State
/// Session switches that last only while the game runs.
/// </summary>
public static class GS
{
    public static bool developerMode;
    public static bool screenshotMode;
    public static int screenshotCount;
    public static int screenshotUpscale = 1;
    /// <summary>
    /// Cleared while a scare or the console takes over the player.
    /// </summary>
    public static bool acceptInput = true;
    public static bool activePlayer = true;
    /// <summary>
    /// Set once GameManager has set up the loaded level.
    /// </summary>
    public static bool levelInitialized;
    /// <summary>
    /// Set while a level's scenes are loading, so its Setup hands the level to GameManager.
    /// </summary>
    public static bool initialLevelLoad;

    public static void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Console commands for the switches above and for debug calls that no scene reaches.
    /// </summary>
    public static void SetupConsoleCommands()
    {
        GameConsole.AddCallback("screenshotmode", (bool val) => screenshotMode = val, "Toggle screenshot mode (F5 saves a screenshot).");
        GameConsole.AddCallback("screenshotupscale", (int val) => screenshotUpscale = val, "Set the screenshot upscale factor.");
        GameConsole.AddCallback("timescale", (string val) => TimeManager.SetTimeScale(float.Parse(val, CultureInfo.InvariantCulture)), "Set the time scale.");
        GameConsole.AddCallback("maxlight", () => RM.flashlight.MaxLight(), "Fill the flashlight.");
        GameConsole.AddCallback("maxallstats", () => RM.tattletail.GetNeeds().MaxAllStats(), "Fill all of the pet's needs.");
        GameConsole.AddCallback("tankhunger", () => RM.tattletail.GetNeeds().TankHunger(), "Empty the pet's hunger.");
        GameConsole.AddCallback("tankgrooming", () => RM.tattletail.GetNeeds().TankGrooming(), "Empty the pet's grooming.");
        GameConsole.AddCallback("tankbattery", () => RM.tattletail.GetNeeds().TankBattery(), "Empty the pet's battery.");
        GameConsole.AddCallback("setlowhunger", () => RM.tattletail.GetNeeds().SetLowHunger(), "Set the pet's hunger low.");
        GameConsole.AddCallback("setlowgrooming", () => RM.tattletail.GetNeeds().SetLowGrooming(), "Set the pet's grooming low.");
        GameConsole.AddCallback("setlowbattery", () => RM.tattletail.GetNeeds().SetLowBattery(), "Set the pet's battery low.");
        GameConsole.AddCallback("recolor", Recolor, "Recolor a named object: recolor NAME COLOR (" + string.Join(", ", Enum.GetNames(typeof(RecolorType))) + ").");
    }

    /// <summary>
    /// A name that no shown object has, or a colour that RecolorType lacks, is refused.
    /// </summary>
    static void Recolor(List<string> args)
    {
        GameObject obj = args.Count == 2 ? GameObject.Find(args[0]) : null;
        if (obj == null || !Enum.TryParse(args[1], true, out RecolorType color) || !Enum.IsDefined(typeof(RecolorType), color))
            throw new FormatException();
        RM.recolorManager.RecolorObject(obj, color);
    }
}
