/*
 * Exercises the enemy's jumpscare. Contact locks input and holds the player in place, the scare
 * plays, and the level reloads from its checkpoint with the earlier quests already done. The
 * console can fire a scare on its own or turn contact into a log line, a seen enemy scares only
 * after her run, and dying on the last quest replays it from the checkpoint before.
 */
using UnityEngine;
using Xunit;

public class JumpscareTests : EnemyWorld
{
    /// <summary>
    /// The scare counts as playing for as long as its holder object is active.
    /// </summary>
    static bool Scare { get { return RM.jumpscare.holder.activeSelf; } }

    [Fact]
    public void TouchingHerPlaysTheJumpscareThenTheLevelResumesFromItsCheckpoint()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Assert.True(OnScreen("The pet is dirty"));
        Console("movetonode 2");
        // Facing node 2 and walking forward for 1.2 seconds brings the player into contact with
        // her.
        Do("face PatrolNode_2", "axis Vertical 1 1.2");
        Assert.True(Scare);
        Assert.False(GS.acceptInput);
        Vector3 at = RM.fpsController.transform.position;
        // Movement input during the scare must leave the position exactly unchanged.
        Do("axis Vertical 1 0.2");
        Assert.Equal(at, RM.fpsController.transform.position);
        Do("wait 8");
        Assert.False(Scare);
        Assert.Equal(LevelEnum._2_MinorMischief, GD.currentLevel);
        // The quests up to the checkpoint's are done, and the player is on its spawn.
        Assert.True(OnScreen("The pet is tired"));
        // The player stands exactly on the spawn point until the walk below shows that input works
        // again.
        Assert.Equal(Find<PlayerSpawn>("PlayerSpawn_Kitchen").GetPosition(), RM.fpsController.transform.position);
        Assert.True(RM.flashlight.GetIsCarrying());
        Do("axis Vertical 1 0.2");
        Assert.NotEqual(Find<PlayerSpawn>("PlayerSpawn_Kitchen").GetPosition(), RM.fpsController.transform.position);
    }

    [Fact]
    public void TheConsoleJumpscarePlaysAloneAndWithJumpscaresOffAKillOnlyLogs()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Console("jumpscare");
        Assert.True(Scare);
        Assert.False(GS.acceptInput);
        // A second request while a scare plays is refused with a log line, and the running scare
        // is not restarted.
        RM.jumpscare.DoJumpscare(null);
        Assert.Contains("Already playing jumpscare!", Output);
        Do("wait 3");
        Assert.False(Scare);
        // After the three second console scare, input and the active player both come back.
        Assert.True(GS.acceptInput && GS.activePlayer);
        Assert.True(OnScreen("The pet is dirty"));
        // With jumpscares off, contact only logs the kill, and she stays on patrol with no scare
        // shown.
        Console("togglejumpscare off", "movetonode 2");
        Do("face PatrolNode_2", "axis Vertical 1 1.5");
        Assert.Contains("JUMPSCARE!", Output);
        Assert.Equal(MamaState.PATROL, State);
        Assert.False(Scare);
    }

    [Fact]
    public void WhenSheIsSeenTheKillWaitsForHerRun()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Console("movetonode 1", "maxlight");
        RM.fpsController.TeleportPlayer(new Vector3(-5f, 1.5f, 2f), Vector3.zero);
        Do("face PatrolNode_1");
        Console("tankhunger", "tankgrooming", "tankbattery");
        Assert.Equal(MamaState.INACTIVE, State);
        // After all three needs are tanked while she is in view, there is no scare at 1.4 seconds.
        // By 2.0 seconds the scare plays with her run sound.
        Do("wait 1.4");
        Assert.False(Scare);
        Do("wait 0.6");
        Assert.True(Scare);
        Assert.True(AudioController.IsPlaying("mama_run"));
    }

    [Fact]
    public void DyingAtTheLastQuestRunsItAgainFromTheCheckpointBefore()
    {
        Start(LevelEnum._7_ThereSheIs, true);
        Do("walkto FoodBag", "press Interact", "wait 3");
        Assert.True(OnScreen("Go to bed"));
        // The quest text after the reload is the same "Go to bed" step, so the last quest runs
        // again from the kitchen checkpoint.
        Manager.RequestJumpscareDeath(true);
        Do("wait 8");
        Assert.True(OnScreen("Go to bed"));
        Assert.Equal(Find<PlayerSpawn>("PlayerSpawn_Kitchen").GetPosition(), RM.fpsController.transform.position);
    }
}
