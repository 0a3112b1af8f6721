/*
 * Plays the carried pet through its needs, emotions, voice and animation. Time is stepped in 60
 * fps frames, and the pet's lines are gathered from the playing audio objects whose names start
 * with "tt_". Needs drain while carried and more slowly in the light, and the neediest need sets
 * the mood. Darkness leads from fear to a scream, and talk requests are queued, dropped or forced.
 * Chatter follows its state, and animation macros pose the eyelids, ears, eyes and mouth and call
 * back once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Macro = TattletailAnimator.Macro;

public class PetTests : TestWorld
{
    static TattletailController Pet { get { return RM.tattletail; } }

    /// <summary>
    /// The check is inclusive on both ends, with a default tolerance of 0.005.
    /// </summary>
    static void Near(float expected, float actual, float within = 0.005f)
    {
        Assert.InRange(actual, expected - within, expected + within);
    }

    /// <summary>Lets time pass and lists the pet's lines in the order they started.</summary>
    static List<string> Lines(float seconds, List<float> pitches = null)
    {
        // Each audio object is listed once, on the first frame it is found playing. The pitch list
        // instead gets one entry per playing frame, so a single line can add many pitches.
        var seen = new HashSet<AudioObject>();
        var lines = new List<string>();
        for (float t = 0f; t < seconds; t += 1f / 60f)
        {
            Frames(1);
            foreach (AudioObject o in Object.FindObjectsOfType<AudioObject>())
            {
                if (!o.audioItem.Name.StartsWith("tt_") || !o.IsPlaying()) continue;
                if (seen.Add(o)) lines.Add(o.audioItem.Name);
                pitches?.Add(o.pitch);
            }
        }
        return lines;
    }

    static float ShakeVolume()
    {
        List<AudioObject> shake = AudioController.GetPlayingAudioObjects("tattle_shake");
        // With no shake sound playing this reads 0; otherwise it takes the first shake object's
        // primary source volume.
        return shake.Count == 0 ? 0f : shake[0].primaryAudioSource.volume;
    }

    [Fact]
    public void PickedUpPetShowsItsNeedsAndFeedingAHungryPetMakesItLaugh()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Assert.False(OnScreen("Hunger"));
        Do("walkto Pet", "press Interact");
        // The needs readout appears only once the pet is carried, and a fresh pet reads full on
        // all three.
        Assert.True(OnScreen("Hunger 100%  Grooming 100%  Battery 100%"));
        Do("wait 2", "walkto Flashlight", "press Interact");
        Console("tankhunger");
        Assert.Contains("tt_eat", Lines(5f));
        Do("walkto FoodBowl", "hold Interact 1.5");
        Assert.True(OnScreen("Hunger 100%"));
        Assert.Contains("tt_laugh", Lines(5f));
    }

    [Fact]
    public void NeedsDrainAtHalfSpeedInTheLightCareLaughsOnlyBelowHalfInTheLightAndPutAwayHides()
    {
        Carry();
        TattletailNeeds needs = Pet.GetNeeds();
        needs.MaxAllStats();
        // In the light, 12 seconds drain hunger by 0.1, dirt by 0.075 and battery by about 0.048.
        // In the dark below, 6 seconds give the same drops, so the lit rate is half the dark rate.
        Do("wait 12");
        Near(0.9f, needs.GetHunger());
        Near(0.925f, needs.GetDirtiness());
        Near(0.952f, needs.GetBattery());
        // Feeding at 0.9 hunger gives no laugh. The grooming and charging from low values give the
        // two laughs that are counted.
        needs.Feed();
        needs.SetLowGrooming();
        needs.Groom();
        needs.SetLowBattery();
        needs.Charge();
        Assert.Equal(2, Lines(9f).FindAll(l => l == "tt_laugh").Count);

        RM.lightsController.RequestLightsOut();
        Do("wait 3.5");
        needs.MaxAllStats();
        Do("wait 6");
        Near(0.9f, needs.GetHunger());
        Near(0.925f, needs.GetDirtiness());
        Near(0.952f, needs.GetBattery());
        // Care from a low value in the dark brings no laugh.
        needs.TankHunger();
        needs.Feed();
        Assert.DoesNotContain("tt_laugh", Lines(1f));

        // Once the pet is put away the needs readout disappears, and hunger stays within 0.02 of
        // full after five seconds.
        Pet.SetTattletail(false);
        Do("wait 5");
        Assert.False(OnScreen("Hunger"));
        Near(1f, needs.GetHunger(), 0.02f);
    }

    [Fact]
    public void DarknessScaresThePetFiveSecondsWithoutLightMakeItScreamAndLightCalmsIt()
    {
        Carry();
        RM.lightsController.RequestLightsOut();
        // After 3.3 seconds of lights out the pet is scared and shakes at half volume. No scream
        // comes in the next 4.5 seconds, but one starts within the second after that, and the
        // shake rises to full.
        Do("wait 3.3");
        Assert.Equal(TattletailEmotion.SCARED, Pet.currentEmotion);
        Assert.Equal(0.5f, ShakeVolume());
        Assert.DoesNotContain("tt_scream", Lines(4.5f));
        Assert.Contains("tt_scream", Lines(1f));
        Assert.Equal(TattletailEmotion.SCREAMING, Pet.currentEmotion);
        Assert.Equal(1f, ShakeVolume());
        // A single flashlight shake only brings the pet back to scared. Two more make it happy and
        // stop the shake sound.
        Do("press ShakeFlashlight", "wait 4");
        Assert.Equal(TattletailEmotion.SCARED, Pet.currentEmotion);
        Do("press ShakeFlashlight", "press ShakeFlashlight", "wait 0.1");
        Assert.Equal(TattletailEmotion.HAPPY, Pet.currentEmotion);
        Assert.Equal(0f, ShakeVolume());
    }

    [Fact]
    public void NeedsSetTheMoodBatteryFirstThenHungerThenDirtEachWithItsLine()
    {
        Carry();
        // Each tanked need overrides the last one: dirt gives DIRTY, added hunger gives HUNGRY,
        // and added low battery gives LOW_BATTERY. Refilling all needs returns the pet to HAPPY.
        Console("tankgrooming");
        Assert.Equal(TattletailEmotion.DIRTY, Pet.currentEmotion);
        Assert.Contains("tt_wantsBrushing", Lines(5f));
        Console("tankhunger");
        Assert.Equal(TattletailEmotion.HUNGRY, Pet.currentEmotion);
        Assert.Contains("tt_eat", Lines(6f));
        Console("tankbattery");
        Assert.Equal(TattletailEmotion.LOW_BATTERY, Pet.currentEmotion);
        Assert.Contains("tt_low_battery", Lines(5f));
        Console("maxallstats");
        Assert.Equal(TattletailEmotion.HAPPY, Pet.currentEmotion);
    }

    [Fact]
    public void TalkWhileTalkingIsDroppedUnlessItMustPlayThenPlaysInOrderAsANoise()
    {
        Carry();
        // Locked chatter keeps the pet from speaking on its own, so the noise indicator starts at
        // 0.
        Pet.SetChatterState(TattletailChatterState.LOCKED);
        Do("wait 3");
        Assert.Equal(0f, RM.hud.noiseIndicator.alpha);
        var done = new List<string>();
        Pet.RequestTalk("tt_bark", false, Macro.Talk, () => done.Add("bark"));
        // The last argument marks a line that must play. The plain eat request comes while the
        // bark is playing and is dropped, while the forced sing and tired requests queue behind
        // the bark.
        Pet.RequestTalk("tt_sing", false, Macro.Talk, () => done.Add("sing"), true);
        Pet.RequestTalk("tt_eat");
        Pet.RequestTalk("tt_tired", false, Macro.Talk, () => done.Add("tired"), true);
        // The noise indicator shows 0.5 while the pet talks.
        Assert.Equal(0.5f, RM.hud.noiseIndicator.alpha);
        Assert.Equal(new[] { "tt_bark", "tt_sing", "tt_tired" }, Lines(16f));
        Assert.Equal(new[] { "bark", "sing", "tired" }, done);
        Assert.False(Pet.IsTalking());

        // After ShutUp even a forced line stays silent until permission is given back.
        Pet.ShutUp();
        Pet.RequestTalk("tt_bark", false, Macro.Talk, null, true);
        Assert.Empty(Lines(5f));
        Pet.GiveBackTalkingPermission();
        Pet.RequestTalk("tt_bark");
        Assert.Equal(new[] { "tt_bark" }, Lines(1f));
    }

    [Fact]
    public void ChatterWaitsForItsCountdownFollowsItsStateAndALowBatteryBendsThePitch()
    {
        Carry();
        // Nothing is said in the first 10 seconds, and exactly one bark comes in the next 4 once
        // the countdown runs out.
        Assert.Empty(Lines(10f));
        Assert.Equal(new[] { "tt_bark" }, Lines(4f));
        Pet.SetChatterState(TattletailChatterState.SINGING);
        Assert.True(Lines(8f).FindAll(l => l == "tt_sing").Count >= 2);
        Pet.SetChatterState(TattletailChatterState.SLEEPY);
        Assert.Contains("tt_tired", Lines(6f));

        var pitches = new List<float>();
        Pet.SetChatterState(TattletailChatterState.LOCKED);
        // A low but not empty battery keeps every frame's pitch at exactly 1.
        Console("setlowbattery");
        Pet.RequestTalk("tt_bark");
        Lines(1.5f, pitches);
        Assert.NotEmpty(pitches);
        Assert.All(pitches, p => Assert.Equal(1f, p));
        // With the battery tanked, the sampled pitch ranges from about 0.5 to 0.6 at its lowest
        // and from 0.9 to 1 at its highest.
        Console("tankbattery");
        pitches.Clear();
        Lines(8f, pitches);
        Assert.InRange(pitches.Min(), 0.5f, 0.6f);
        Assert.InRange(pitches.Max(), 0.9f, 1f);
    }

    [Fact]
    public void FeedingAtTheBowlPlaysTheEatingAnimation()
    {
        Carry();
        Do("walkto FoodBowl", "wait 5", "hold Interact 1.5");
        TattletailAnimator anim = Pet.tattletail.GetComponentInChildren<TattletailAnimator>();
        float mouth = 0f;
        // Within 30 frames of feeding, the mouth blend shape opens past 20, the ears tilt to ±22.5
        // degrees on z, and the eyes turn to about -60 degrees on x.
        for (int i = 0; i < 30; i++, Frames(1)) mouth = Mathf.Max(mouth, anim.flesh.GetBlendShapeWeight(0));
        Assert.True(mouth > 20f);
        Reached(22.5f, Angle(anim.earLeft, 2));
        Reached(-22.5f, Angle(anim.earRight, 2));
        Assert.InRange(Quaternion.Angle(anim.eyeLeft.localRotation, Quaternion.Euler(-60f, 0f, 0f)), 0f, 15f);
    }

    /// <summary>A part eases to its target, with some variance, but may stop a frame short of it.</summary>
    static void Reached(float target, float angle)
    {
        // The tolerance is ±5.5 degrees, with the side nearer zero widened to 82 percent. For 22.5
        // the allowed range is 13.94 to 28; for -22.5 it is -28 to -13.94.
        float low = target - 5.5f, high = target + 5.5f;
        Assert.InRange(angle, Mathf.Min(low, low * 0.82f), Mathf.Max(high, high * 0.82f));
    }

    static float Angle(Transform t, int axis)
    {
        float a = axis == 0 ? t.localEulerAngles.x : t.localEulerAngles.z;
        // Euler angles above 180 are folded into the negative range, so 337.5 reads as -22.5. Axis
        // 0 reads x, and any other value reads z.
        return a > 180f ? a - 360f : a;
    }

    [Fact]
    public void MacrosPoseTheirPartsAndCallBackOnceWhenDoneInterruptedOrInactive()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        TattletailAnimator anim = GameObject.Find("Friend").GetComponentInChildren<TattletailAnimator>();
        void Pose(Macro macro, float lid, float ear)
        {
            anim.PlayMacro(macro);
            Do("wait 0.45");
            Reached(lid, Angle(anim.eyelidLeft, 0));
            Reached(ear, Angle(anim.earLeft, 2));
        }
        float Peak(Macro macro, Transform part, int axis)
        {
            anim.PlayMacro(macro);
            float peak = 0f;
            // The peak is taken over 30 frames, and the extra second lets the macro settle before
            // the next one.
            for (int i = 0; i < 30; i++, Frames(1)) peak = Mathf.Max(peak, Angle(part, axis));
            Do("wait 1");
            return peak;
        }
        Reached(30f, Peak(Macro.Blink, anim.eyelidLeft, 0));
        Reached(15f, Peak(Macro.AdjustEars, anim.earLeft, 2));
        Pose(Macro.LookAround, -45f, 15f);
        Assert.InRange(Quaternion.Angle(anim.eyeLeft.localRotation, Quaternion.Euler(0f, 55f, 0f)), 0f, 15f);
        // A blink or an ear move starts from where the part stands.
        float lid = Angle(anim.eyelidLeft, 0), ear = Angle(anim.earLeft, 2);
        anim.PlayMacro(Macro.Blink);
        // Just after a blink or an ear move starts, the part is within one degree of where it
        // stood.
        Near(lid, Angle(anim.eyelidLeft, 0), 1f);
        anim.PlayMacro(Macro.AdjustEars);
        Near(ear, Angle(anim.earLeft, 2), 1f);
        Pose(Macro.LookAroundScared, -79f, 15f);
        Pose(Macro.LookAroundSuspicious, 0f, 15f);
        Pose(Macro.TalkScared, -79f, 7.5f);
        Pose(Macro.TalkDemon, -79f, 7.5f);
        Assert.InRange(Quaternion.Angle(anim.eyeLeft.localRotation, Quaternion.Euler(-120f, 0f, 0f)), 0f, 15f);
        Do("wait 5");
        Pose(Macro.Scream, -79f, 7.5f);
        // At 0.45 seconds into the scream the mouth is still shut; 0.8 seconds later it has
        // opened.
        Assert.Equal(0f, anim.flesh.GetBlendShapeWeight(0));
        Do("wait 0.8");
        Assert.True(anim.flesh.GetBlendShapeWeight(0) > 0f);

        int first = 0, second = 0;
        anim.PlayMacro(Macro.LookAround, () => first++);
        Do("wait 3");
        Assert.Equal(1, first);
        anim.PlayMacro(Macro.LookAround, () => { if (++first == 2) anim.PlayMacro(Macro.Talk); });
        Do("wait 0.5");
        // Interrupting the running LookAround calls its callback at once, which counts to 2 and
        // starts Talk from inside the callback. Three seconds later each counter shows its
        // callback ran only once.
        anim.PlayMacro(Macro.LookAround, () => { if (++second == 1) anim.PlayMacro(Macro.Blink); });
        Assert.Equal(2, first);
        Do("wait 3");
        Assert.Equal(2, first);
        Assert.Equal(1, second);

        anim.gameObject.SetActive(false);
        // On an inactive object the macro calls back at once.
        anim.PlayMacro(Macro.Talk, () => first++);
        Assert.Equal(3, first);
    }
}
