using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world, fresh game statics and its own saved data, and drives the
/// game through the Player's commands where it can.
/// </summary>
public abstract class TestWorld : IDisposable
{
    readonly TextWriter console = System.Console.Out;
    protected readonly StringWriter output = new StringWriter();

    protected TestWorld()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        PlayerPrefs.Reload();
        EngineLoop.Reset();
        foreach (Type t in new[] { typeof(RM), typeof(GS), typeof(GameConsole), typeof(GameManager), typeof(Utils), typeof(AudioController) })
            ResetStatics(t);
        GS.acceptInput = GS.activePlayer = true;
        GS.screenshotUpscale = 1;
        GD.Initialize();
        Steamworks.SteamUserStats.achievements.Clear();
        SteamManager.Initialized = true;
        Application.isEditor = false;
        Time.timeScale = 1f;
        UnityEngine.Random.InitState(1);
        System.Console.SetOut(output);
    }

    static void ResetStatics(Type t)
    {
        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (f.IsInitOnly || f.IsLiteral) continue;
            if (f.GetValue(null) is System.Collections.IDictionary d) d.Clear();
            else f.SetValue(null, f.FieldType == typeof(string) ? "" : f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        }
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        System.Console.SetOut(console);
    }

    /// <summary>What the game and the Player printed so far.</summary>
    protected string Output { get { return output.ToString(); } }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step(1f / 60f);
    }

    protected static void Press(string keyOrButton)
    {
        Input.Hold(keyOrButton, true);
        EngineLoop.Step(1f / 60f);
        Input.Hold(keyOrButton, false);
        EngineLoop.Step(1f / 60f);
    }

    /// <summary>Runs Player commands, one a line, as typed.</summary>
    protected static void Do(params string[] lines)
    {
        foreach (string line in lines) Program.Execute(line);
    }

    protected static List<string> Screen() { return Program.ScreenTexts(); }

    protected static bool OnScreen(string text) { return Screen().Exists(t => t.Contains(text)); }

    /// <summary>Starts the Player at the brightness screen.</summary>
    protected static void Boot() { Program.Boot(); }

    /// <summary>Boots with the brightness already set, then plays the level from the menu.</summary>
    protected static void PlayLevel(LevelEnum level)
    {
        PlayerPrefs.SetInt("brightnessAdjusted", 1);
        Boot();
        Do("wait 3");
        GameManager.PlayLevel(level);
        Do("wait 5");
    }

    /// <summary>Walks to the pet and the flashlight and picks both up.</summary>
    protected static readonly string[] PetAndLight = { "walkto Pet", "press Interact", "wait 2", "walkto Flashlight", "press Interact" };

    /// <summary>Plays the level and picks up the pet and the flashlight.</summary>
    protected static void Carry(LevelEnum level = LevelEnum._1_ANightToRemember)
    {
        PlayLevel(level);
        Do(PetAndLight);
    }

    /// <summary>Turns developer mode on, opens the console, types each command and closes it.</summary>
    protected static void Console(params string[] commands)
    {
        Do("press BackQuote+Equals", "press Tab");
        foreach (string c in commands) Do("type " + c);
        Do("press Escape");
    }

    /// <summary>A part of the house, shown or hidden.</summary>
    protected static GameObject InHouse(string name)
    {
        return Array.Find(GameObject.Find("House").GetComponentsInChildren<Transform>(true), t => t.name == name).gameObject;
    }

    protected static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
