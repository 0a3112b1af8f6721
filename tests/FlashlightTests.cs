using UnityEngine;
using Xunit;

public class FlashlightTests : TestWorld
{
    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

    [Fact]
    public void CarriedFlashlightDrainsAndAShakeRechargesAndMakesANoise()
    {
        var audio = new GameObject("Audio").AddComponent<AudioController>();
        foreach (string n in new[] { "flashlight_die", "flashlight_danger", "mama_idle", "mama_idle_alert" })
            audio.items.Add(new AudioItem { Name = n, clip = Clip(n) });

        var hudObject = new GameObject("HUD");
        hudObject.SetActive(false);
        HUD hud = hudObject.AddComponent<HUD>();
        hud.questText = hudObject.AddComponent<SuperTextMesh>();
        hud.hintText = hudObject.AddComponent<SuperTextMesh>();
        hud.tattletailStatsHolder = new GameObject("Stats");
        hud.tattletailStatsText = hud.tattletailStatsHolder.AddComponent<UnityEngine.UI.Text>();
        hud.holdBar = hudObject.AddComponent<UnityEngine.UI.Image>();
        hud.noiseIndicator = hudObject.AddComponent<CanvasGroup>();
        hudObject.SetActive(true);

        RM.mamaManager = new GameObject("Mama").AddComponent<MamaManager>();
        var player = new GameObject("Player");
        player.SetActive(false);
        var cam = new GameObject("Camera");
        cam.transform.SetParent(player.transform);
        player.AddComponent<FirstPersonController>().cameraTransform = cam.transform;
        FlashlightController flashlight = player.AddComponent<FlashlightController>();
        flashlight.flashlight = new GameObject("Flashlight");
        flashlight.flashlightTemplate = new GameObject("Hand").transform;
        flashlight.flashlightShakeTemplate = new GameObject("ShakeHand").transform;
        flashlight.spotlight = flashlight.flashlight.AddComponent<Light>();
        flashlight.lightIntensityCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        flashlight.maxSpotlightIntensity = 1f;
        flashlight.positionSpring = new TorvaBexSpringVector3();
        player.SetActive(true);
        player.transform.position = new Vector3(2f, 0f, 3f);

        Frames(1);
        flashlight.SetFlashlight(true);
        flashlight.MaxLight();
        EngineLoop.Run(10f);
        // The spotlight shows the charge left, a frame behind the timer.
        Assert.InRange(flashlight.spotlight.intensity * 30f, 19.9f, 20.1f);
        Assert.Equal(0f, hud.noiseIndicator.alpha);

        Press("ShakeFlashlight");
        Assert.InRange(flashlight.spotlight.intensity * 30f, 24.9f, 25.1f);
        Assert.True(hud.noiseIndicator.alpha > 0f);
    }
}
