/*
 * Holds four meters for the toy, where 0 means a need is unmet. Hunger, battery and dirtiness
 * start full at 1; boredom starts at 0.01. Each unlocked meter decays every frame at its max
 * divided by its max time, at half speed while the lights are on, and stops at 0. Feed, Groom and
 * Charge refill their meter. When boredom reaches 0, the next quest is activated. Quests lock
 * boredom while running and refill it on completion.
 */
using UnityEngine;
public class TattletailNeeds : MonoBehaviour
{
	private float currentHunger = 1f;
	private float currentBattery = 1f;
	private float currentDirtiness = 1f;
	/// <summary>
	/// Boredom starts almost empty, so 0.3 s of unlocked decay with the lights off (0.6 s with them
	/// on) empties it and activates the next quest.
	/// </summary>
	private float currentBoredom = 0.01f;
	private float maxHunger = 1f;
	private float maxBattery = 1f;
	private float maxBoredom = 1f;
	private float maxDirtiness = 1f;
	private float hungerDecreasePerSecond;
	private float batteryDecreasePerSecond;
	private float boredomDecreasePerSecond;
	private float dirtinessDecreasePerSecond;
	private float hungerMaxTime = 60f;
	private float boredomMaxTime = 30f;
	private float batteryMaxTime = 125f;
	private float dirtinessMaxTime = 80f;
	private bool hungerLocked;
	private bool batteryLocked;
	private bool boredomLocked;
	private bool dirtinessLocked;
	private float lightsOnDecayMultiplier = 0.5f;
	/// <summary>
	/// Example: hunger drops 1/60 per second, so a full meter lasts 60 s with the lights off and
	/// 120 s with them on. The other full meters last 125 s (battery), 80 s (dirtiness) and 30 s
	/// (boredom) with the lights off.
	/// </summary>
	private void Awake()
	{
		this.hungerDecreasePerSecond = this.maxHunger / this.hungerMaxTime;
		this.batteryDecreasePerSecond = this.maxBattery / this.batteryMaxTime;
		this.boredomDecreasePerSecond = this.maxBoredom / this.boredomMaxTime;
		this.dirtinessDecreasePerSecond = this.maxDirtiness / this.dirtinessMaxTime;
	}
	private void Update()
	{
		this.UpdateStats();
	}
	public bool IsHungry()
	{
		return this.currentHunger <= 0f;
	}
	public float GetHunger()
	{
		return this.currentHunger;
	}
	public bool IsBatteryDead()
	{
		return this.currentBattery <= 0f;
	}
	public float GetBattery()
	{
		return this.currentBattery;
	}
	public bool IsDirty()
	{
		return this.currentDirtiness <= 0f;
	}
	public float GetDirtiness()
	{
		return this.currentDirtiness;
	}
	public void Feed(bool playSound = true)
	{
		// ShutUp then GiveBackTalkingPermission stops the complaint line without leaving talk
		// blocked, although a queued request is discarded during that cleanup.
		if (AudioController.IsPlaying("tt_eat"))
		{
			RM.tattletail.ShutUp();
			RM.tattletail.GiveBackTalkingPermission();
		}
		// Hunger is tested before the refill, so the laugh needs it below half. mustPlay queues
		// the laugh if another line is playing.
		if (RM.lightsController.AreLightsOn() && playSound && this.currentHunger < 0.5f)
		{
			RM.tattletail.RequestTalk("tt_laugh", false, TattletailAnimator.Macro.Talk, null, true);
		}
		this.currentHunger = this.maxHunger;
	}
	public void Groom(bool playSound = true)
	{
		if (AudioController.IsPlaying("tt_wantsBrushing"))
		{
			RM.tattletail.ShutUp();
			RM.tattletail.GiveBackTalkingPermission();
		}
		if (RM.lightsController.AreLightsOn() && playSound && this.currentDirtiness < 0.5f)
		{
			RM.tattletail.RequestTalk("tt_laugh", false, TattletailAnimator.Macro.Talk, null, true);
		}
		this.currentDirtiness = this.maxDirtiness;
	}
	public void Charge(bool playSound = true)
	{
		if (AudioController.IsPlaying("tt_low_battery"))
		{
			RM.tattletail.ShutUp();
			RM.tattletail.GiveBackTalkingPermission();
		}
		if (RM.lightsController.AreLightsOn() && playSound && this.currentBattery < 0.5f)
		{
			RM.tattletail.RequestTalk("tt_laugh", false, TattletailAnimator.Macro.Talk, null, true);
		}
		this.currentBattery = this.maxBattery;
	}
	/// <summary>
	/// Refills all three meters without sounds. Boredom is not changed.
	/// </summary>
	public void MaxAllStats()
	{
		this.Feed(false);
		this.Groom(false);
		this.Charge(false);
	}
	public void TankHunger()
	{
		this.currentHunger = 0f;
	}
	public void SetLowHunger()
	{
		this.currentHunger = 0.25f;
	}
	public void TankGrooming()
	{
		this.currentDirtiness = 0f;
	}
	public void SetLowGrooming()
	{
		this.currentDirtiness = 0.25f;
	}
	public void TankBattery()
	{
		this.currentBattery = 0f;
	}
	public void SetLowBattery()
	{
		this.currentBattery = 0.16f;
	}
	public void LockAllNeeds()
	{
		this.LockHunger();
		this.LockBoredom();
		this.LockBattery();
		this.LockDirtiness();
	}
	public void UnlockAllNeeds()
	{
		this.UnlockHunger();
		this.UnlockBoredom();
		this.UnlockBattery();
		this.UnlockDirtiness();
	}
	public void LockHunger()
	{
		this.hungerLocked = true;
	}
	public void UnlockHunger()
	{
		this.hungerLocked = false;
	}
	public void LockBoredom()
	{
		this.boredomLocked = true;
	}
	public void LockBattery()
	{
		this.batteryLocked = true;
	}
	public void UnlockBattery()
	{
		this.batteryLocked = false;
	}
	public void UnlockBoredom()
	{
		this.boredomLocked = false;
	}
	public void LockDirtiness()
	{
		this.dirtinessLocked = true;
	}
	public void UnlockDirtiness()
	{
		this.dirtinessLocked = false;
	}
	public void OnQuestStarted()
	{
		this.LockBoredom();
	}
	/// <summary>
	/// After a refill, boredom lasts 30 s, or 60 s with the lights on, before the next quest
	/// activates.
	/// </summary>
	public void OnQuestComplete()
	{
		this.currentBoredom = this.maxBoredom;
		this.UnlockBoredom();
	}
	private void UpdateStats()
	{
		float decayMultiplier = 1f;
		if (RM.lightsController.AreLightsOn())
		{
			decayMultiplier = this.lightsOnDecayMultiplier;
		}
		if (!this.hungerLocked && this.currentHunger > 0f)
		{
			this.currentHunger -= this.hungerDecreasePerSecond * decayMultiplier * Time.deltaTime;
			if (this.currentHunger <= 0f)
			{
				// The meter is clamped to 0 and its handler runs once. After that the
				// greater-than-0 check stops further decay until the meter is refilled.
				this.currentHunger = 0f;
				this.OnHungerMin();
			}
		}
		if (!this.boredomLocked && this.currentBoredom > 0f)
		{
			this.currentBoredom -= this.boredomDecreasePerSecond * decayMultiplier * Time.deltaTime;
			if (this.currentBoredom <= 0f)
			{
				this.currentBoredom = 0f;
				this.OnBoredomMin();
			}
		}
		if (!this.dirtinessLocked && this.currentDirtiness > 0f)
		{
			this.currentDirtiness -= this.dirtinessDecreasePerSecond * decayMultiplier * Time.deltaTime;
			if (this.currentDirtiness <= 0f)
			{
				this.currentDirtiness = 0f;
				this.OnDirtinessMin();
			}
		}
		if (!this.batteryLocked && this.currentBattery > 0f)
		{
			this.currentBattery -= this.batteryDecreasePerSecond * decayMultiplier * Time.deltaTime;
			if (this.currentBattery <= 0f)
			{
				this.currentBattery = 0f;
				this.OnBatteryMin();
			}
		}
	}
	private void OnHungerMin()
	{
	}
	private void OnBoredomMin()
	{
		RM.questOrder.ActivateNextQuest(false);
	}
	private void OnDirtinessMin()
	{
	}
	private void OnBatteryMin()
	{
	}
}
