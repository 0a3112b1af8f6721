/*
 * These tests follow the enemy through her states with MamaManager. A wave brings music, fog and
 * then darkness, she patrols her nodes, travels hidden between them, reacts to noise and to the
 * flashlight, and then everything is restored. EnemyWorld supplies the shared setup and read-only
 * probes. Each property asks again on every call, so Her is null whenever she is out of the scene.
 * Until steps single frames and returns the game time that passed, and most tests compare that
 * time against an expected timer. Starting in manual mode keeps waves from appearing on their own,
 * so a test can put her on a chosen node with console commands.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Helpers for the enemy's tests: a level with the pet and the flashlight in hand.</summary>
public abstract class EnemyWorld : TestWorld
{
    protected static MamaManager Manager { get { return RM.mamaManager; } }
    protected static GameObject Her { get { return GameObject.Find("MamaEvil"); } }
    protected static MamaState State { get { return RM.mamaManager.GetCurrentState(); } }
    protected static bool LightsOn { get { return RM.lightsController.AreLightsOn(); } }
    protected static bool Music { get { return AudioController.IsPlaying("mama_music"); } }

    /// <summary>Plays a level and picks up the pet and the flashlight; manual keeps waves away.</summary>
    protected static void Start(LevelEnum level, bool manual = false)
    {
        Carry(level);
        Do("wait 3");
        // The pet's chatter is locked before any test steps run.
        RM.tattletail.SetChatterState(TattletailChatterState.LOCKED);
        if (manual) Manager.MakeSpawnerManual();
    }

    /// <summary>Steps frames until the condition holds; the seconds it took.</summary>
    protected static float Until(System.Func<bool> condition, float max = 120f)
    {
        float start = Time.time;
        while (!condition() && Time.time - start < max) Frames(1);
        Assert.True(condition());
        return Time.time - start;
    }
}

public class EnemyTests : EnemyWorld
{
    [Fact]
    public void AWaveFadesTheLightsOutBringsHerAndEnds()
    {
        Start(LevelEnum._2_MinorMischief);
        // Jumpscares are off, so contact with her cannot end the wave before its normal end.
        Console("togglejumpscare off");
        Assert.Null(Her);
        Until(() => Music);
        var fog = Find<HxVolumetricParticleSystem>("Fog");
        Assert.True(AudioController.IsPlaying("tt_warning"));
        Assert.True(fog.GetComponent<ParticleSystem>().isPlaying);
        Do("wait 1.5");
        // Half way through the fade the fog's density lies between 0.3 and 0.7, while the lights
        // are still on and she is still inactive.
        Assert.InRange(fog.DensityStrength, 0.3f, 0.7f);
        Assert.True(LightsOn);
        Assert.Equal(MamaState.INACTIVE, State);
        // Lights out is the moment she appears, on a PatrolNode_ parent, and the foyer light is
        // disabled as well.
        Until(() => !LightsOn);
        Assert.Equal(MamaState.PATROL, State);
        Assert.StartsWith("PatrolNode_", Her.transform.parent.name);
        Assert.False(Find<Light>("Light_Foyer").enabled);
        // When the wave ends she is removed and the lights come back. The fog particles stop
        // within 3.5 s.
        Until(() => State == MamaState.INACTIVE);
        Assert.Null(Her);
        Assert.True(LightsOn);
        Assert.True(Find<Light>("Light_Foyer").enabled);
        Do("wait 3.5");
        Assert.False(fog.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void WaitsFollowTheCurvesAndAnActiveQuestShortensThem()
    {
        // Flat curves at 1 and 2 turn the chance factors into constants, so every wait is exact.
        // The level flow is changed before Boot so the level reads these values.
        var info = Utils.GetLevelFlow().GetLevelByEnum(LevelEnum._2_MinorMischief).mamaSpawnerInfo;
        info.activationChance = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        info.deactivationChance = AnimationCurve.Linear(0f, 2f, 1f, 2f);
        PlayerPrefs.SetInt("brightnessAdjusted", 1);
        Boot();
        Do("wait 3");
        GameManager.PlayLevel(LevelEnum._2_MinorMischief);
        Until(() => GS.levelInitialized);
        Manager.ToggleJumpscares(false);
        // No quest done and the first one active: 45 / 2, 15 * 2, then the fade and 40 / 2.
        Assert.InRange(Until(() => Music), 22.4f, 22.6f);
        Until(() => !LightsOn);
        Assert.InRange(Until(() => !Music), 29.9f, 30.1f);
        Assert.InRange(Until(() => Music), 22.9f, 23.1f);
    }

    [Fact]
    public void ManualModeEndsAWaveOnceActiveAndBringsNoMore()
    {
        Start(LevelEnum._2_MinorMischief);
        Manager.ToggleJumpscares(false);
        Until(() => Music);
        // Switched to manual after the music starts, the wave still puts the lights out and then
        // ends within two frames with the lights back on.
        Manager.MakeSpawnerManual();
        Until(() => !LightsOn);
        Frames(2);
        Assert.Equal(MamaState.INACTIVE, State);
        Assert.True(LightsOn);
        Do("wait 90");
        Assert.False(Music);
        // Deactivation requested straight after activation takes effect right after lights out.
        Manager.StartActivation();
        Manager.RequestDeactivation();
        Until(() => !LightsOn);
        Frames(2);
        Assert.Equal(MamaState.INACTIVE, State);
        Do("wait 4");
        // Activation alone still reaches patrol in manual mode, and MakeSpawnerManual ends that
        // patrol at once.
        Manager.StartActivation();
        Until(() => !LightsOn);
        Do("wait 5");
        Assert.Equal(MamaState.PATROL, State);
        Manager.MakeSpawnerManual();
        Assert.Equal(MamaState.INACTIVE, State);
        Assert.True(LightsOn);
    }

    [Fact]
    public void SheWaitsThenTravelsHiddenToAnotherNode()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Console("movetonode 3", "quickmama on");
        Assert.Equal(MamaState.PATROL, State);
        Assert.Equal("PatrolNode_3", Her.transform.parent.name);
        // She is not watched while the player faces the front door, so her timer runs. The wait is
        // about 10 s, she is invisible during travel, and travel takes 1 to 2 s.
        Do("face FrontDoor");
        Assert.InRange(Until(() => State == MamaState.TRAVEL), 9.8f, 10.2f);
        Assert.Null(Her);
        Assert.InRange(Until(() => State == MamaState.PATROL), 1f, 2f);
        Assert.NotEqual("PatrolNode_3", Her.transform.parent.name);
        // On an interesting node the wait is the shorter one.
        Her.GetComponent<Mama>().currentPatrolNode.SetAsInteresting();
        Assert.InRange(Until(() => State == MamaState.TRAVEL, 8f), 4.9f, 5.5f);
    }

    static Renderer Marker(string node)
    {
        // When the node has no Sphere child, Transform.Find returns null and the ?. makes the
        // result null too. The test relies on this once the debug view is off.
        return Find<PatrolNode>(node).transform.Find("Sphere")?.GetComponent<Renderer>();
    }

    [Fact]
    public void SheStaysWhileWatchedAndMovesByTheGrowingChance()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Console("movetonode 4", "quickmama on", "nodedebugvis on");
        // While she is watched for 14 s she stays on node 4, and the node shows the visible debug
        // material.
        Do("face PatrolNode_4", "wait 14");
        Assert.Equal("PatrolNode_4", Her.transform.parent.name);
        Assert.Equal("DebugVisibleMat", Marker("PatrolNode_4").material.name);
        Do("face FrontDoor");
        // Her timer has already run out, so she leaves within 0.7 s of the player looking away.
        Assert.InRange(Until(() => State == MamaState.TRAVEL), 0.4f, 0.7f);
        Console("quickmama off");
        Until(() => State == MamaState.PATROL);
        // Checks at the end of the 10 s wait and every 3 s after, the fifth one certain.
        // Counted in whole frames, so the sum of frame times carries no rounding.
        float t = Mathf.RoundToInt(Until(() => State == MamaState.TRAVEL, 30f) * 60f) / 60f;
        Assert.InRange(t, 9.9f, 22.3f);
        // For example, if travel starts at frame 781, t is 13.0167 and (t - 10) % 3 is 0.0167,
        // which lands near a check at 13 s. A time of 11.5 s would fail.
        Assert.InRange((t - 10f) % 3f, 0f, 0.3f);
        Assert.Equal("DebugInvisibleMat", Marker("PatrolNode_4").material.name);
        Console("nodedebugvis off");
        Assert.Null(Marker("PatrolNode_4"));
    }

    static void Moves(int count)
    {
        // The move starts from her current node, so each move must leave the node she was on.
        PatrolNode last = Her.GetComponent<Mama>().currentPatrolNode;
        for (int i = 0; i < count; i++)
        {
            // Each round refills the light, speeds her up and runs out her patrol timer, so she
            // travels right away. Between rounds the test fails if travel takes more than 5 s or
            // arrival more than 3 s.
            RM.flashlight.MaxLight();
            Her.GetComponent<Mama>().QuickMama(true);
            Her.GetComponent<Mama>().MaxPatrolTime();
            Until(() => State == MamaState.TRAVEL, 5f);
            Until(() => State == MamaState.PATROL, 3f);
            PatrolNode node = Her.GetComponent<Mama>().currentPatrolNode;
            Assert.NotEqual(last, node);
            Assert.False(node.IsVisibleToPlayer() || node.IsCloseToPlayer());
            // The node she picks must be on the same floor as the player, judged by IsAboveGround.
            Assert.Equal(Manager.IsAboveGround(RM.fpsController.transform.position), Manager.IsAboveGround(node.transform.position));
            last = node;
        }
    }

    [Fact]
    public void SheNeverPicksANodeThePlayerSeesOrStandsNearAndKeepsToTheirFloor()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Console("movetonode 4", "maxlight");
        // From here node 1 is visible and node 2 is close, so both should be ruled out for every
        // move.
        RM.fpsController.TeleportPlayer(new Vector3(-4f, 1.5f, 2f), Vector3.zero);
        Do("face PatrolNode_1");
        Assert.True(Find<PatrolNode>("PatrolNode_1").IsVisibleToPlayer());
        Assert.True(Find<PatrolNode>("PatrolNode_2").IsCloseToPlayer());
        Moves(6);
        // The player is moved below ground and turned round, and the next four moves must stay
        // downstairs.
        RM.fpsController.TeleportPlayer(new Vector3(10f, -1.5f, 1.5f), new Vector3(0f, 180f, 0f));
        Moves(4);
    }

    [Fact]
    public void ANoiseNearHerAlertsHerAndASecondOneKills()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Console("movetonode 2");
        // A shake near her raises an alert. A second shake within a second ends the wave with a
        // jumpscare.
        Do("face FrontDoor", "press ShakeFlashlight");
        Assert.True(Manager.IsOnAlert());
        Assert.True(AudioController.IsPlaying("mama_alert_enter"));
        Do("wait 1", "press ShakeFlashlight");
        Assert.Equal(MamaState.INACTIVE, State);
        Assert.True(RM.jumpscare.holder.activeSelf);
    }

    [Fact]
    public void OnlyANearNoiseOnHerFloorAlertsAndFarOnesHurryHer()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Console("movetonode 2", "quickmama on");
        Do("face FrontDoor");
        // Another floor, too far, then within the cooldown: none alerts. Far ones hurry her on.
        Manager.OnNoise(new Vector3(-5f, -1.5f, 2f));
        Manager.OnNoise(new Vector3(-5f, 1.5f, 8f));
        Do("wait 0.5");
        Manager.OnNoise(new Vector3(-5f, 1.5f, 3f));
        Do("wait 0.5");
        Assert.False(Manager.IsOnAlert());
        float t = Until(() =>
        {
            // A far noise is sent on every frame. Travel must begin within 8 s, earlier than the
            // undisturbed wait in the travel test.
            Manager.OnNoise(new Vector3(-5f, 1.5f, 30f));
            return State == MamaState.TRAVEL;
        }, 9f);
        Assert.True(t < 8f);
    }

    [Fact]
    public void TheSteadyFlashlightOnHerDiesAndNearHerItFlickers()
    {
        Start(LevelEnum._2_MinorMischief, true);
        Console("movetonode 1", "maxlight");
        RM.fpsController.TeleportPlayer(new Vector3(-5f, 1.5f, 2f), Vector3.zero);
        // 10 away it flickers; 5.5 away it dies once the shake is over; gone, she leaves it alone.
        Do("face PatrolNode_1", "wait 0.5");
        Assert.True(RM.flashlight.IsGlowing());
        Assert.True(AudioController.IsPlaying("flashlight_danger"));
        Assert.False(Manager.IsOnAlert());
        // Half a metre from her the light still glows 0.5 s after the shake, but has died by 1.2 s
        // and she is alerted.
        RM.fpsController.TeleportPlayer(new Vector3(-0.5f, 1.5f, 2f), Vector3.zero);
        Do("face PatrolNode_1", "press ShakeFlashlight", "wait 0.5");
        Assert.True(RM.flashlight.IsGlowing());
        Do("wait 0.7");
        Assert.False(RM.flashlight.IsGlowing());
        Assert.True(Manager.IsOnAlert());
        // Once she is deactivated, refilling the light leaves it glowing.
        Manager.DeactivateMama();
        Console("maxlight");
        Do("wait 0.5");
        Assert.True(RM.flashlight.IsGlowing());
    }
}
