using UnityEngine;

/// <summary>
/// Starts levels, sets up a level once its scenes are loaded, restarts it from the stored
/// checkpoint and moves on when it is complete.
/// </summary>
public static class GameManager
{
    /// <summary>
    /// Spawn ID to resume from when the level has been restarted; empty for a fresh start.
    /// </summary>
    static string restartCheckpoint = string.Empty;

    /// <summary>
    /// Saves the level as the one to continue and loads its scenes through the loader.
    /// </summary>
    public static void PlayLevel(LevelEnum level)
    {
        LevelData levelData = Utils.GetLevelFlow().GetLevelByEnum(level);
        if (levelData == null)
        {
            Debug.LogError("Level not in the level flow: " + level);
            return;
        }

        GD.currentLevel = level;
        GD.SaveCurrentLevel();

        GS.levelInitialized = false;
        GS.initialLevelLoad = true;

        RM.loader.LoadScene(levelData.scenes);
    }

    /// <summary>
    /// Called by the level's Setup once the level and the player are loaded.
    /// </summary>
    public static void OnSceneLoadComplete()
    {
        RM.questOrder = Object.FindObjectOfType<QuestOrder>();
        RM.lightsController = Object.FindObjectOfType<LightsController>();
        RM.patrolNodeSet = Object.FindObjectOfType<PatrolNodeSet>();
        RM.recolorManager = Object.FindObjectOfType<RecolorManager>();

        foreach (QuestBase quest in Object.FindObjectsOfType<QuestBase>())
        {
            quest.RegisterSelf();
        }

        PlayerSpawn restartSpawn = null;
        foreach (PlayerSpawn spawn in Object.FindObjectsOfType<PlayerSpawn>())
        {
            if (spawn.spawnHereOnLevelStart)
                RM.fpsController.TeleportPlayer(spawn.GetPosition(), spawn.GetOrientation());
            if (restartCheckpoint != string.Empty && spawn.spawnID == restartCheckpoint)
                restartSpawn = spawn;
        }

        if (restartSpawn != null)
            RM.questOrder.EnterCheckpointMode(restartSpawn);
        restartCheckpoint = string.Empty;

        LevelData levelData = Utils.GetLevelFlow().GetLevelByEnum(GD.currentLevel);
        if (levelData != null && levelData.mamaSpawnerInfo.spawnMama)
            RM.mamaManager.CreateMamaSpawner();

        GS.initialLevelLoad = false;
        GS.levelInitialized = true;
        GS.acceptInput = true;
        GS.activePlayer = true;

        RM.questOrder.StartQuesting();
    }

    /// <summary>
    /// Reloads the level after a death; it resumes from the quest order's stored checkpoint.
    /// </summary>
    public static void OnLevelRestart()
    {
        restartCheckpoint = RM.questOrder.GetStoredCheckpoint();
        PlayLevel(GD.currentLevel);
    }

    /// <summary>
    /// Unlocks the level's achievement and starts the next level.
    /// </summary>
    public static void CompleteLevel()
    {
        Achievements.UnlockAchievementForLevel(GD.currentLevel);

        LevelFlow flow = Utils.GetLevelFlow();
        int index = flow.levels.IndexOf(flow.GetLevelByEnum(GD.currentLevel));
        if (index + 1 < flow.levels.Count)
            PlayLevel((LevelEnum)System.Enum.Parse(typeof(LevelEnum), flow.levels[index + 1].name));
    }
}
