using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level in the flow: its LevelEnum member's name, its title, the scenes to load (the first
/// replaces the rest, the others are added) and the enemy wave tuning.
/// </summary>
[System.Serializable]
public class LevelData
{
    public string name;
    public string levelName;
    public List<string> scenes = new List<string>();
    public MamaSpawnerInfo mamaSpawnerInfo = new MamaSpawnerInfo();
}

/// <summary>
/// The levels in the order they are played.
/// </summary>
public class LevelFlow
{
    public List<LevelData> levels = new List<LevelData>();

    public LevelFlow()
    {
        AddLevel(LevelEnum._1_ANightToRemember, "A Night To Remember", "house", false, 60f);
        AddLevel(LevelEnum._2_MinorMischief, "Minor Mischief", "house", true, 45f);
        AddLevel(LevelEnum._3_MamasBoy, "Mama's Boy", "house", true, 40f);
        AddLevel(LevelEnum._4_FunnyGames, "Funny Games", "house", false, 35f);
        AddLevel(LevelEnum._5_VideoHorrorSystem, "Video Horror System", "commercial", false, 30f);
        AddLevel(LevelEnum._6_TheParty, "The Party", "house", false, 30f);
        AddLevel(LevelEnum._7_ThereSheIs, "There She Is", "house", true, 25f);
        AddLevel(LevelEnum._8_Christmas, "Christmas", "house", true, 20f);
    }

    /// <summary>
    /// Levels whose quests bring the enemy themselves have no waves. Later levels bring the first
    /// wave sooner; every wave after it comes sooner and stays longer as the quests progress.
    /// </summary>
    void AddLevel(LevelEnum level, string levelName, string scene, bool spawnMama, float initialActivationMin)
    {
        LevelData data = new LevelData();
        data.name = level.ToString();
        data.levelName = levelName;
        data.scenes.Add(scene);
        data.mamaSpawnerInfo.spawnMama = spawnMama;
        data.mamaSpawnerInfo.initialActivationMin = initialActivationMin;
        data.mamaSpawnerInfo.secondaryActivationMin = AnimationCurve.Linear(0f, 40f, 1f, 20f);
        data.mamaSpawnerInfo.deactivationMin = AnimationCurve.Linear(0f, 15f, 1f, 30f);
        data.mamaSpawnerInfo.activationChance = AnimationCurve.Linear(0f, 0.1f, 1f, 0.3f);
        data.mamaSpawnerInfo.deactivationChance = AnimationCurve.Linear(0f, 0.3f, 1f, 0.1f);
        levels.Add(data);
    }

    /// <summary>
    /// Null for a level that is not in the flow.
    /// </summary>
    public LevelData GetLevelByEnum(LevelEnum level)
    {
        return levels.Find(l => l.name == level.ToString());
    }
}
