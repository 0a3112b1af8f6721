/*
 * Walks the player to named objects in a played level and checks what the crosshair prompt shows
 * and what a press or a hold does. A press picks up the pet, a hold fills a bar and completes only
 * when held long enough, a disabled interactable answers with a sound, and a hidden one shows
 * nothing.
 */
using UnityEngine;
using Xunit;

public class InteractionTests : TestWorld
{
    /// <summary>
    /// Feeding is judged by how far this value rises.
    /// </summary>
    static float Hunger() { return RM.tattletail.GetNeeds().GetHunger(); }

    [Fact]
    public void TheCrosshairShowsThePromptAndAPressOrAFullHoldCompletesIt()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        Do("walkto Pet");
        Assert.True(OnScreen("[Pick Up]"));
        Do("press Interact");
        Assert.True(RM.tattletail.GetIsCarrying());
        Assert.False(OnScreen("[Pick Up]"));
        RM.tattletail.GetNeeds().SetLowHunger();
        Do("walkto Charger", "walkto FoodBowl");
        Assert.True(OnScreen("[Feed]\n(HOLD)"));
        // Half a second shows the bar at 45 to 59 percent. A separate 0.6 second hold still leaves
        // hunger below half, so partial holds do not add up; only the single 1.1 second hold feeds
        // the pet.
        Do("hold Interact 0.5");
        Assert.Matches(@"\[screen\] HoldBar (4[5-9]|5\d)%", Output);
        Do("hold Interact 0.6");
        Assert.True(Hunger() < 0.5f);
        Do("hold Interact 1.1");
        Assert.True(Hunger() > 0.99f);
    }

    [Fact]
    public void ADisabledInteractableIsAnsweredWithoutRunningAndAHiddenOneShowsNothing()
    {
        PlayLevel(LevelEnum._1_ANightToRemember);
        RM.tattletail.GetNeeds().SetLowHunger();
        Do("walkto FoodBowl");
        Assert.True(OnScreen("[Feed]\n(DISABLED)"));
        // With zero hold time the press acts at once. Hunger staying at the low value of 0.25
        // therefore shows that the disabled state blocked the feed.
        Find<Interactable>("FoodBowl").holdTime = 0f;
        Do("press Interact");
        Assert.True(AudioController.IsPlaying("interact_disabled"));
        Assert.Equal(0.25f, Hunger(), 2);
        Do("walkto Phone");
        Assert.DoesNotContain(Screen(), t => t.StartsWith("["));
        // Two presses on a hidden interactable play no refusal sound and leave the phone
        // unanswered.
        Do("press Interact", "wait 0.5", "press Interact");
        Assert.False(AudioController.IsPlaying("interact_disabled"));
        Assert.False(GD.HasAnsweredPhone());
    }
}
