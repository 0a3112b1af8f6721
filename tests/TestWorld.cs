using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world, fresh game statics and its own saved data.
/// </summary>
public abstract class TestWorld : IDisposable
{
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
        UnityEngine.Random.InitState(1);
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
    }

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
}
