/*
 * These tests follow the carried flashlight's charge, which is read from the spotlight's
 * brightness. The charge drains by one each second, a shake adds five with a noise that nearby
 * enemies hear, and the charge also sets the beam's angle and range. Freeze, flicker and kill
 * change the charge from outside, and in level three looking the statue in the face kills the
 * light.
 */
using UnityEngine;
using Xunit;

public class FlashlightTests : TestWorld
{
    /// <summary>The charge in seconds, as the spotlight shows it (a frame behind the timer).</summary>
    static float Charge()
    {
        // The charge is the intensity's share of the maximum times maxChargeTime. If intensity
        // were half the maximum and maxChargeTime 30, the result would be 15.
        return RM.flashlight.spotlight.intensity / RM.flashlight.maxSpotlightIntensity * RM.flashlight.maxChargeTime;
    }

    [Fact]
    public void CarriedFlashlightRisesIntoTheHandDrainsAndAShakeRechargesWithANoise()
    {
        Carry(LevelEnum._1_ANightToRemember);
        Transform carried = RM.flashlight.flashlight.transform, hand = RM.flashlight.flashlightTemplate;
        // The flashlight starts more than 0.3 below the hand and is within 0.01 of it after one
        // second.
        Assert.True(carried.position.y < hand.position.y - 0.3f);
        Do("wait 1");
        Assert.True(Vector3.Distance(carried.position, hand.position) < 0.01f);

        RM.tattletail.ShutUp();
        // The 10 s drain from maxlight leaves about 20, and a shake adds 5 to reach about 25, with
        // the noise indicator showing.
        Console("maxlight");
        Do("wait 10");
        Assert.InRange(Charge(), 19.9f, 20.1f);
        Assert.Equal(0f, RM.hud.noiseIndicator.alpha);
        Do("press ShakeFlashlight");
        Assert.InRange(Charge(), 24.85f, 25.05f);
        Assert.True(RM.hud.noiseIndicator.alpha > 0.4f);

        RM.mamaManager.InitializeNewMama();
        RM.mamaManager.ActivateMama();
        Transform node = Object.FindObjectOfType<Mama>().currentPatrolNode.transform;
        // A shake far from her node does not alert her. The same shake 4 units away does.
        Do("wait 1", "press ShakeFlashlight");
        Assert.False(RM.mamaManager.IsOnAlert());
        RM.fpsController.TeleportPlayer(node.position + Vector3.right * 4f, Vector3.zero);
        Do("wait 1", "press ShakeFlashlight");
        Assert.True(RM.mamaManager.IsOnAlert());
    }

    [Fact]
    public void ChargeStopsAtEmptyAndFullShapesTheSpotlightAndCanBeFrozenFlickeredAndKilled()
    {
        Carry(LevelEnum._1_ANightToRemember);
        FlashlightController flashlight = RM.flashlight;
        Console("maxlight");
        Do("press ShakeFlashlight");
        // A shake at full charge does not go past about 30. At full charge the beam is 75 degrees
        // wide and reaches 22.
        Assert.InRange(Charge(), 29.9f, 30f);
        Assert.Equal(75f, flashlight.spotlight.spotAngle, 0);
        Assert.Equal(22f, flashlight.spotlight.range, 0);
        // After 31 s the charge has stopped at empty and the beam has shrunk to 30 degrees and 10.
        // A shake from empty gives about 5.
        Do("wait 31");
        Assert.False(flashlight.IsGlowing());
        Assert.Equal(30f, flashlight.spotlight.spotAngle);
        Assert.Equal(10f, flashlight.spotlight.range);
        Do("press ShakeFlashlight");
        Assert.InRange(Charge(), 4.95f, 5f);

        // While frozen, a shake adds nothing. After unfreezing, the next shake adds 5 again.
        flashlight.FreezeCharge();
        Do("press ShakeFlashlight");
        Assert.InRange(Charge(), 4.9f, 4.95f);
        flashlight.UnfreezeCharge();
        Do("press ShakeFlashlight");
        Assert.InRange(Charge(), 9.85f, 9.95f);

        // The danger sound lasts under half a second, and the charge drops by more than half a
        // second of drain would take.
        flashlight.RequestFlicker();
        Assert.True(AudioController.IsPlaying("flashlight_danger"));
        Do("wait 0.5");
        Assert.False(AudioController.IsPlaying("flashlight_danger"));
        Assert.InRange(Charge(), 7.8f, 7.95f);

        // KillLight sets the charge to zero and plays the die sound.
        flashlight.KillLight();
        Do("wait 0.1");
        Assert.True(AudioController.IsPlaying("flashlight_die"));
        Assert.Equal(0f, Charge());
    }

    [Fact]
    public void ComingFaceToFaceWithTheStatueKillsTheLightAndCompletesItsQuestThenShakingChargesAgain()
    {
        Carry(LevelEnum._3_MamasBoy);
        Console("maxlight");
        Do("wait 3", "walkto BasementAmbience", "wait 3");
        // The player is teleported face to face with the statue. Within one frame the light dies
        // and the statue is gone.
        RM.fpsController.TeleportPlayer(new Vector3(0f, 1.5f, 18f), Vector3.zero);
        Frames(1);
        Assert.True(AudioController.IsPlaying("flashlight_die"));
        Assert.False(RM.flashlight.IsGlowing());
        Assert.Null(GameObject.Find("MamaStatue"));
        // The statue does not block charging afterwards. The Bedtime quest text shows two seconds
        // later.
        Do("press ShakeFlashlight", "wait 0.5");
        Assert.True(Charge() > 0f);
        Do("wait 1.5");
        Assert.True(OnScreen("Bedtime"));
    }
}
