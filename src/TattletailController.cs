/*
 * Drives the carried toy: its spring-follow position, its emotion state machine, its voice lines
 * and its shake. Update runs EmotionUpdate, which works only while the toy is carried; it picks an
 * emotion from TattletailNeeds and the flashlight level, and each emotion can request talk or
 * animations. Update then applies the shake, finishes talks whose sound outlasted the animation,
 * counts down idle chatter and bends the voice pitch when the battery is low. FixedUpdate leads
 * the toy towards tattletailTemplate through positionSpring. Only one line plays at a time;
 * CleanupSound frees the slot, starts the next queued request and then runs the finished line's
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class TattletailController : MonoBehaviour
{
	private bool _isCarryingTattletail;
	public GameObject tattletail;
	public Transform tattletailTemplate;
	private Transform currentTarget;
	public TorvaBexSpringVector3 positionSpring;
	private AudioObject _shakeSound;
	public TattletailEmotion currentEmotion;
	private float currentEmoteTimer;
	/// <summary>
	/// Callback of the line now playing. RequestTalk will not start a new line while this is set,
	/// so CleanupSound clears it before starting the next one.
	/// </summary>
	private TattletailAnimator.MacroFinishedCallback talkCallback;
	private bool isTalking;
	/// <summary>
	/// Set when the talk animation ended before its sound did; Update then calls OnTalkComplete
	/// again once the sound stops.
	/// </summary>
	private bool checkForSoundEnd;
	public TattletailChatterState currentChatterState;
	private float singChatterRandomMin;
	/// <summary>
	/// Seconds of full darkness left before SCARED becomes SCREAMING. It is reset to
	/// screamingStartMax when SCARED is entered and when the light rises above scaredThreshold.
	/// </summary>
	private float screamingStartTimer;
	/// <summary>
	/// While true, RequestTalk drops every request, including mustPlay ones. ShutUp sets it and
	/// GiveBackTalkingPermission clears it.
	/// </summary>
	private bool shutupMode;
	private TattletailAnimator animator;
	private TattletailNeeds needs;
	public float shakeDist;
	public float shakeOmega;
	/// <summary>
	/// Added to the spring position in UpdateMovement and recomputed by UpdateShake every frame.
	/// </summary>
	private Vector3 _shakeOffset = Vector3.zero;
	public float rotationEaseSpeed = 12f;
	public float maxDistNormal = 0.5f;
	public float maxDistShake = 1f;
	/// <summary>
	/// When battery is at or below batteryPitchAdjustStart, the voice pitch drifts between a floor
	/// and startingPitch. The floor falls from 1 at that battery level to batteryPitchMin at empty.
	/// </summary>
	private float batteryPitchMin = 0.5f;
	private float batteryPitchAdjustStart = 0.15f;
	private float startingPitch = 1f;
	private float pitchInc = 0.025f;
	public float positionAngNormal = 15f;
	public float positionDampNormal = 0.8f;
	private float emoteTimer = 5f;
	private float emoteChance = 0.5f;
	private string currentSound = string.Empty;
	private float chatterRandomizeMin = 10f;
	private float chatterRandomizeMax = 30f;
	/// <summary>
	/// Seconds until the next idle chatter; SetTattletail resets it to 15 on pickup.
	/// </summary>
	private float currentChatterCountdown = 15f;
	private float singChatterRandomMax = 1f;
	private float standardChatterRandomizeMin = 10f;
	private float standardChatterRandomizeMax = 30f;
	/// <summary>
	/// mustPlay requests that arrived while a line could not start. CleanupSound takes them oldest
	/// first.
	/// </summary>
	private List<TalkRequest> talkRequestStack = new List<TalkRequest>();
	private float scaredThreshold = 0.25f;
	private float screamingStartMax = 5f;
	/// <summary>
	/// Audio objects of the line now playing. Update bends their pitch, and CleanupSound empties
	/// the list.
	/// </summary>
	private List<AudioObject> objs = new List<AudioObject>();
	/// <summary>
	/// The two start values differ, so the first UpdateShake sees a change and stops any leftover
	/// shake sound. At -1 nothing new is played.
	/// </summary>
	private float _currentShakeAmount = -1f;
	private float _lastShakeAmount = -2f;
	private void Start()
	{
		RM.tattletail = this;
		this.positionSpring.CurrentPos = this.tattletailTemplate.position;
		this.positionSpring.TargetValue = this.tattletailTemplate.position;
		this.currentTarget = this.tattletailTemplate;
		// The needs component is added to the toy at runtime and starts locked, so nothing decays
		// before pickup.
		this.needs = this.tattletail.AddComponent<TattletailNeeds>();
		this.needs.LockAllNeeds();
		this.SetTattletail(false, false);
		this.tattletail.SetLayer(LayerMask.NameToLayer("Carryable"), false);
		// Fetched after SetTattletail(false) has deactivated the toy, which is why inactive
		// children must be included. Until this line, animator is null and RequestTalk refuses to
		// start lines.
		this.animator = this.tattletail.GetComponentInChildren<TattletailAnimator>(true);
	}
	public bool IsTalking()
	{
		return this.isTalking;
	}
	public bool GetIsCarrying()
	{
		return this._isCarryingTattletail;
	}
	public TattletailNeeds GetNeeds()
	{
		return this.needs;
	}
	/// <summary>
	/// Shows or hides the toy and its HUD stats. Needs decay only while the toy is carried. On
	/// pickup the toy snaps to the template pose and says tt_pickup unless silent. On drop any
	/// playing line is stopped and cleaned up.
	/// </summary>
	public void SetTattletail(bool carry, bool silent = false)
	{
		RM.hud.ShowTattletailStats(carry);
		if (carry)
		{
			this.tattletail.SetActive(true);
			this.positionSpring.CurrentPos = this.tattletailTemplate.position;
			this.tattletail.transform.position = this.positionSpring.CurrentPos;
			this.tattletail.transform.rotation = this.tattletailTemplate.rotation;
			this.positionSpring.TargetValue = this.tattletailTemplate.position;
			this.currentTarget = this.tattletailTemplate;
			// The spring starts 3 units below its target, so after pickup the toy springs up into
			// the held position.
			this.positionSpring.CurrentPos += Vector3.down * 3f;
			this.currentChatterCountdown = 15f;
			if (!silent)
			{
				this.RequestTalk("tt_pickup", false, TattletailAnimator.Macro.Talk, null, false);
			}
		}
		else
		{
			this.tattletail.SetActive(false);
		}
		this._isCarryingTattletail = carry;
		if (this._isCarryingTattletail)
		{
			this.needs.UnlockAllNeeds();
		}
		else
		{
			this.needs.LockAllNeeds();
			// With no line playing there is nothing to stop. The early return comes after the
			// needs are locked, so no state is left out.
			if (this.currentSound == string.Empty)
			{
				return;
			}
			AudioController.Stop(this.currentSound);
			this.CleanupSound();
		}
	}
	/// <summary>
	/// Stops the current line and blocks further talk. The finished line's callback still runs.
	/// Because shutupMode is already set when CleanupSound retries the queue, the next queued
	/// request is discarded. TattletailNeeds calls GiveBackTalkingPermission right after this to
	/// cut just one line.
	/// </summary>
	public void ShutUp()
	{
		this.shutupMode = true;
		if (this.currentSound == string.Empty)
		{
			return;
		}
		AudioController.Stop(this.currentSound);
		this.CleanupSound();
	}
	/// <summary>
	/// Frees the talk slot. The callback is taken and cleared before the queued request is retried,
	/// because RequestTalk rejects new lines while talkCallback is set. The old callback runs last,
	/// possibly after the next line has already begun.
	/// </summary>
	private void CleanupSound()
	{
		this.objs.Clear();
		this.isTalking = false;
		this.currentSound = string.Empty;
		this.checkForSoundEnd = false;
		TattletailAnimator.MacroFinishedCallback callback = this.talkCallback;
		this.talkCallback = null;
		if (this.talkRequestStack.Count > 0)
		{
			TalkRequest talkRequest = this.talkRequestStack[0];
			this.talkRequestStack.RemoveAt(0);
			// Retried with mustPlay false, so a request that still cannot start is discarded
			// rather than queued again. This happens, for example, when the toy is now inactive or
			// talk is shut up.
			this.RequestTalk(talkRequest.soundName, talkRequest.useSpecificMacro, talkRequest.macro, talkRequest.talkCallback, false);
		}
		if (callback != null)
		{
			callback();
		}
	}
	public void GiveBackTalkingPermission()
	{
		this.shutupMode = false;
	}
	/// <summary>
	/// Idle animations are skipped while talking, so they never replace the talk macro.
	/// </summary>
	public void RequestAnimation(TattletailAnimator.Macro macro)
	{
		if (this.isTalking)
		{
			return;
		}
		this.animator.PlayMacro(macro, null);
	}
	/// <summary>
	/// Starts a voice line with a matching animation. If the toy is busy, the AudioController check
	/// returns null, the animator is missing or the toy is inactive, the request is dropped, or
	/// queued when mustPlay is set. Unless useSpecificMacro is set, the macro follows the emotion:
	/// SCARED uses TalkScared, SCREAMING uses Scream and the others use Talk.
	/// </summary>
	public void RequestTalk(string soundName, bool useSpecificMacro = false, TattletailAnimator.Macro macro = TattletailAnimator.Macro.Talk, TattletailAnimator.MacroFinishedCallback callback = null, bool mustPlay = false)
	{
		// Checked before the busy test, so shut-up mode drops even mustPlay requests instead of
		// queuing them.
		if (this.shutupMode)
		{
			return;
		}
		if (this.isTalking || SingletonMonoBehaviour<AudioController>.DoesInstanceExist() == null || this.animator == null || !this.tattletail.activeSelf)
		{
			if (!mustPlay)
			{
				return;
			}
			this.talkRequestStack.Add(new TalkRequest
			{
				soundName = soundName,
				talkCallback = callback,
				useSpecificMacro = useSpecificMacro,
				macro = macro
			});
			return;
		}
		else
		{
			this.isTalking = true;
			this.currentSound = soundName;
			AudioController.Play(soundName, this.tattletail.transform);
			// Every started line is reported as a noise at the toy's position; BaseUpdate keeps
			// reporting it each frame while talking.
			RM.mamaManager.OnNoise(this.tattletail.transform.position, false);
			this.objs = AudioController.GetPlayingAudioObjects(this.currentSound, false);
			if (this.objs.Count > 0)
			{
				// The first audio object's pitch becomes the upper bound for battery pitch bending
				// in Update.
				this.startingPitch = this.objs[0].pitch;
			}
			else
			{
				this.startingPitch = 1f;
			}
			TattletailAnimator.Macro talkMacro = macro;
			if (!useSpecificMacro)
			{
				switch (this.currentEmotion)
				{
				case TattletailEmotion.HAPPY:
					talkMacro = TattletailAnimator.Macro.Talk;
					break;
				case TattletailEmotion.SCARED:
					talkMacro = TattletailAnimator.Macro.TalkScared;
					break;
				case TattletailEmotion.SCREAMING:
					talkMacro = TattletailAnimator.Macro.Scream;
					break;
				case TattletailEmotion.HUNGRY:
					talkMacro = TattletailAnimator.Macro.Talk;
					break;
				case TattletailEmotion.DIRTY:
					talkMacro = TattletailAnimator.Macro.Talk;
					break;
				case TattletailEmotion.LOW_BATTERY:
					talkMacro = TattletailAnimator.Macro.Talk;
					break;
				}
			}
			if (this.talkCallback != null)
			{
				Debug.LogError("TalkCallback was not cleared!");
				return;
			}
			this.talkCallback = callback;
			// OnTalkComplete runs when the animation macro ends, which may be before the sound
			// does.
			this.animator.PlayMacro(talkMacro, this.OnTalkComplete);
			return;
		}
	}
	/// <summary>
	/// If the sound is still playing, the talk slot stays held and Update polls for the end through
	/// checkForSoundEnd; otherwise the slot is freed at once.
	/// </summary>
	private void OnTalkComplete()
	{
		if (AudioController.IsPlaying(this.currentSound))
		{
			this.checkForSoundEnd = true;
		}
		else
		{
			this.CleanupSound();
		}
	}
	/// <summary>
	/// Runs the exit handler of the old emotion, then the enter handler of the new one; HAPPY and
	/// SCARED also receive the old emotion. Zeroing currentEmoteTimer restarts the emote cycle in
	/// BaseUpdate.
	/// </summary>
	private void SetEmotion(TattletailEmotion newEmotion)
	{
		if (this.currentEmotion == newEmotion)
		{
			return;
		}
		this.currentEmoteTimer = 0f;
		switch (this.currentEmotion)
		{
		case TattletailEmotion.HAPPY:
			this.OnExitHappy();
			break;
		case TattletailEmotion.SCARED:
			this.OnExitScared();
			break;
		case TattletailEmotion.SCREAMING:
			this.OnExitScreaming();
			break;
		case TattletailEmotion.HUNGRY:
			this.OnExitHungry();
			break;
		case TattletailEmotion.DIRTY:
			this.OnExitDirty();
			break;
		case TattletailEmotion.LOW_BATTERY:
			this.OnExitLowBattery();
			break;
		}
		TattletailEmotion previousEmotion = this.currentEmotion;
		this.currentEmotion = newEmotion;
		switch (this.currentEmotion)
		{
		case TattletailEmotion.HAPPY:
			this.OnEnterHappy(previousEmotion);
			break;
		case TattletailEmotion.SCARED:
			this.OnEnterScared(previousEmotion);
			break;
		case TattletailEmotion.SCREAMING:
			this.OnEnterScreaming();
			break;
		case TattletailEmotion.HUNGRY:
			this.OnEnterHungry();
			break;
		case TattletailEmotion.DIRTY:
			this.OnEnterDirty();
			break;
		case TattletailEmotion.LOW_BATTERY:
			this.OnEnterLowBattery();
			break;
		}
	}
	private void EmotionUpdate()
	{
		// While the toy is not carried, emotions freeze and _currentShakeAmount keeps its last
		// value.
		if (!this.GetIsCarrying())
		{
			return;
		}
		this.BaseUpdate();
		switch (this.currentEmotion)
		{
		case TattletailEmotion.HAPPY:
			this.HappyUpdate();
			return;
		case TattletailEmotion.SCARED:
			this.ScaredUpdate();
			return;
		case TattletailEmotion.SCREAMING:
			this.ScreamingUpdate();
			return;
		case TattletailEmotion.HUNGRY:
			this.HungryUpdate();
			return;
		case TattletailEmotion.DIRTY:
			this.DirtyUpdate();
			return;
		case TattletailEmotion.LOW_BATTERY:
			this.LowBatteryUpdate();
			return;
		default:
			return;
		}
	}
	private void OnEnterHappy(TattletailEmotion previousEmotion)
	{
		this.RequestAnimation(TattletailAnimator.Macro.AdjustEars);
		if (previousEmotion == TattletailEmotion.SCREAMING)
		{
			this.RequestTalk("tt_laugh", false, TattletailAnimator.Macro.Talk, null, false);
		}
	}
	private void OnExitHappy()
	{
	}
	private void OnEnterScared(TattletailEmotion prevEmotion)
	{
		this.RequestAnimation(TattletailAnimator.Macro.LookAroundScared);
		this.screamingStartTimer = this.screamingStartMax;
	}
	private void OnExitScared()
	{
	}
	private void OnEnterScreaming()
	{
		this.RequestAnimation(TattletailAnimator.Macro.LookAroundScared);
	}
	private void OnExitScreaming()
	{
	}
	private void OnEnterHungry()
	{
	}
	private void OnExitHungry()
	{
	}
	private void OnEnterDirty()
	{
	}
	private void OnEnterLowBattery()
	{
	}
	private void OnExitDirty()
	{
	}
	private void OnExitLowBattery()
	{
	}
	private void BaseUpdate()
	{
		if (this.isTalking)
		{
			RM.mamaManager.OnNoise(this.tattletail.transform.position, false);
		}
		// The timer refills to 5 s once it is at or below 0, then decreases, so the emotion update
		// sees it at or below 0 only on the frame it crosses zero. Example: at 0.01 with dt 0.016
		// it becomes -0.006, HAPPY may emote, and the next frame refills it to 5.
		if (this.currentEmoteTimer <= 0f)
		{
			this.currentEmoteTimer = this.emoteTimer;
		}
		this.currentEmoteTimer -= Time.deltaTime;
		// With the lights on, fear does not last. An unmet need wins in the order battery, hunger,
		// dirt; otherwise the toy turns HAPPY. In every other case (lights off, or an emotion that
		// is not fear) the else branch applies.
		if (RM.lightsController.AreLightsOn() && (this.currentEmotion == TattletailEmotion.SCARED || this.currentEmotion == TattletailEmotion.SCREAMING))
		{
			if (this.needs.IsBatteryDead())
			{
				this.SetEmotion(TattletailEmotion.LOW_BATTERY);
				return;
			}
			if (this.needs.IsHungry())
			{
				this.SetEmotion(TattletailEmotion.HUNGRY);
				return;
			}
			if (this.needs.IsDirty())
			{
				this.SetEmotion(TattletailEmotion.DIRTY);
				return;
			}
			this.SetEmotion(TattletailEmotion.HAPPY);
			return;
		}
		else
		{
			// SCREAMING is left alone here; ScreamingUpdate handles leaving it by flashlight
			// level.
			if (this.currentEmotion == TattletailEmotion.SCREAMING)
			{
				return;
			}
			if (this.needs.IsBatteryDead())
			{
				if (this.currentEmotion != TattletailEmotion.LOW_BATTERY)
				{
					this.SetEmotion(TattletailEmotion.LOW_BATTERY);
				}
			}
			else if (this.needs.IsHungry())
			{
				if (this.currentEmotion != TattletailEmotion.HUNGRY)
				{
					this.SetEmotion(TattletailEmotion.HUNGRY);
				}
			}
			else if (this.needs.IsDirty() && this.currentEmotion != TattletailEmotion.DIRTY)
			{
				this.SetEmotion(TattletailEmotion.DIRTY);
			}
			// A need emotion whose needs are all met again returns to HAPPY or SCARED by
			// flashlight level. Example with threshold 0.25: light 0.3 gives HAPPY, and light 0.25
			// or lower gives SCARED.
			if ((this.currentEmotion == TattletailEmotion.LOW_BATTERY || this.currentEmotion == TattletailEmotion.HUNGRY || this.currentEmotion == TattletailEmotion.DIRTY) && !this.needs.IsBatteryDead() && !this.needs.IsHungry() && !this.needs.IsDirty())
			{
				if (RM.flashlight.GetLightPercentage() > this.scaredThreshold)
				{
					this.screamingStartTimer = this.screamingStartMax;
					this.SetEmotion(TattletailEmotion.HAPPY);
					return;
				}
				this.SetEmotion(TattletailEmotion.SCARED);
			}
			return;
		}
	}
	/// <summary>
	/// No shake. When the emote timer crosses zero, there is a 0.5 chance of an idle animation,
	/// split into thirds: below 0.33 LookAround, below 0.66 Blink, otherwise AdjustEars. The toy
	/// becomes SCARED when the flashlight drops below scaredThreshold.
	/// </summary>
	private void HappyUpdate()
	{
		this._currentShakeAmount = 0f;
		if (this.currentEmoteTimer <= 0f && UnityEngine.Random.value < this.emoteChance)
		{
			float roll = UnityEngine.Random.value;
			if (roll < 0.33f)
			{
				this.RequestAnimation(TattletailAnimator.Macro.LookAround);
			}
			else if (roll < 0.66f)
			{
				this.RequestAnimation(TattletailAnimator.Macro.Blink);
			}
			else
			{
				this.RequestAnimation(TattletailAnimator.Macro.AdjustEars);
			}
		}
		if (RM.flashlight.GetLightPercentage() < this.scaredThreshold)
		{
			this.SetEmotion(TattletailEmotion.SCARED);
		}
	}
	public float GetScaredThreshold()
	{
		return this.scaredThreshold;
	}
	private void ScaredUpdate()
	{
		this._currentShakeAmount = 0.5f;
		// Two rolls of 0.5 and 0.33 give about a one-in-six chance per emote cycle.
		if (this.currentEmoteTimer <= 0f && UnityEngine.Random.value < this.emoteChance && UnityEngine.Random.value < 0.33f)
		{
			this.RequestAnimation(TattletailAnimator.Macro.LookAroundScared);
		}
		if (RM.flashlight.GetLightPercentage() > this.scaredThreshold)
		{
			this.screamingStartTimer = this.screamingStartMax;
			this.SetEmotion(TattletailEmotion.HAPPY);
			return;
		}
		// Dim light between 0 and the threshold freezes the countdown without resetting it.
		// Example: 3 s of darkness, then dim light, then darkness again gives a scream after 2
		// more seconds.
		if (RM.flashlight.GetLightPercentage() <= 0f)
		{
			this.screamingStartTimer -= Time.deltaTime;
			if (this.screamingStartTimer <= 0f)
			{
				this.SetEmotion(TattletailEmotion.SCREAMING);
			}
		}
	}
	/// <summary>
	/// Full shake. Any light above 0 leaves SCREAMING, and entering SCARED resets the scream
	/// countdown to 5 s. In darkness tt_scream restarts whenever the previous line has ended.
	/// </summary>
	private void ScreamingUpdate()
	{
		this._currentShakeAmount = 1f;
		if (RM.flashlight.GetLightPercentage() > this.scaredThreshold)
		{
			this.SetEmotion(TattletailEmotion.HAPPY);
			return;
		}
		if (RM.flashlight.GetLightPercentage() > 0f)
		{
			this.SetEmotion(TattletailEmotion.SCARED);
			return;
		}
		if (!this.isTalking)
		{
			this.RequestTalk("tt_scream", false, TattletailAnimator.Macro.Talk, null, false);
		}
	}
	/// <summary>
	/// Repeats its complaint line whenever no line is playing, until BaseUpdate changes the emotion
	/// after the need is met.
	/// </summary>
	private void HungryUpdate()
	{
		this._currentShakeAmount = 0f;
		if (!this.isTalking)
		{
			this.RequestTalk("tt_eat", false, TattletailAnimator.Macro.Talk, null, false);
		}
	}
	private void DirtyUpdate()
	{
		this._currentShakeAmount = 0f;
		if (!this.isTalking)
		{
			this.RequestTalk("tt_wantsBrushing", false, TattletailAnimator.Macro.Talk, null, false);
		}
	}
	private void LowBatteryUpdate()
	{
		this._currentShakeAmount = 0f;
		if (!this.isTalking)
		{
			this.RequestTalk("tt_low_battery", false, TattletailAnimator.Macro.Talk, null, false);
		}
	}
	public void OnFlashlightKilled()
	{
	}
	/// <summary>
	/// Idle chatter runs only with the lights on and the toy HAPPY; otherwise the countdown is
	/// frozen. Once the countdown reaches 0 it waits, without going negative further, until no line
	/// is playing. Then it picks a new delay and chatters.
	/// </summary>
	private void UpdateChatter()
	{
		if (RM.lightsController == null || !RM.lightsController.AreLightsOn())
		{
			return;
		}
		if (this.currentEmotion != TattletailEmotion.HAPPY)
		{
			return;
		}
		if (this.currentChatterCountdown <= 0f)
		{
			if (!this.isTalking)
			{
				// Float Random.Range includes both ends: 10 to 30 s normally, 0 to 1 s while
				// SINGING.
				this.currentChatterCountdown = UnityEngine.Random.Range(this.chatterRandomizeMin, this.chatterRandomizeMax);
				this.RequestNewChatter();
				return;
			}
		}
		else
		{
			this.currentChatterCountdown -= Time.deltaTime;
		}
	}
	private void RequestNewChatter()
	{
		switch (this.currentChatterState)
		{
		case TattletailChatterState.STANDARD:
			this.RequestTalk("tt_bark", false, TattletailAnimator.Macro.Talk, null, false);
			return;
		case TattletailChatterState.SLEEPY:
			this.RequestTalk("tt_tired", false, TattletailAnimator.Macro.Talk, null, false);
			return;
		case TattletailChatterState.SINGING:
			this.RequestTalk("tt_sing", false, TattletailAnimator.Macro.Talk, null, false);
			return;
		// LOCKED plays nothing, but UpdateChatter has already drawn a new delay, so the silent
		// cycle repeats.
		case TattletailChatterState.LOCKED:
			break;
		default:
			return;
		}
	}
	/// <summary>
	/// Changing to any state other than STANDARD zeroes the countdown, so the new state chatters on
	/// the next eligible frame. STANDARD keeps the current countdown.
	/// </summary>
	public void SetChatterState(TattletailChatterState newState)
	{
		if (this.currentChatterState != newState && newState != TattletailChatterState.STANDARD)
		{
			this.currentChatterCountdown = 0f;
		}
		this.currentChatterState = newState;
		if (newState == TattletailChatterState.SINGING)
		{
			// singChatterRandomMin has no initializer, so it holds 0.
			this.chatterRandomizeMin = this.singChatterRandomMin;
			this.chatterRandomizeMax = this.singChatterRandomMax;
			return;
		}
		this.chatterRandomizeMin = this.standardChatterRandomizeMin;
		this.chatterRandomizeMax = this.standardChatterRandomizeMax;
	}
	private void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime returns the fixed step, so the rotation ease in
		// UpdateMovement uses that step.
		this.UpdateMovement(this.currentTarget, this.maxDistNormal, this.positionAngNormal, this.positionDampNormal);
	}
	private void Update()
	{
		// The emotion update runs first so this frame's shake amount is set before UpdateShake
		// compares it with _lastShakeAmount, which is updated only afterwards.
		this.EmotionUpdate();
		this.UpdateShake(this._currentShakeAmount);
		this._lastShakeAmount = this._currentShakeAmount;
		if (this.checkForSoundEnd && !AudioController.IsPlaying(this.currentSound))
		{
			this.OnTalkComplete();
		}
		this.UpdateChatter();
		if (this.objs.Count > 0)
		{
			float battery = this.needs.GetBattery();
			for (int i = 0; i < this.objs.Count; i++)
			{
				AudioSource source = this.objs[i].GetComponent<AudioSource>();
				if (source != null)
				{
					if (battery <= this.batteryPitchAdjustStart)
					{
						float pitch = source.pitch;
						// Example: at battery 0.075 the floor is 1 - 0.5 × (0.075 / 0.15) = 0.75,
						// and at 0 it is 0.5. Each frame pitch steps down 0.025 with chance 0.5,
						// up with chance 0.25, or stays.
						float minPitch = 1f - (1f - this.batteryPitchMin) * ((this.batteryPitchAdjustStart - battery) / this.batteryPitchAdjustStart);
						if (UnityEngine.Random.value > 0.5f)
						{
							pitch = Mathf.Max(pitch - this.pitchInc, minPitch);
						}
						else if (UnityEngine.Random.value > 0.5f)
						{
							pitch = Mathf.Min(pitch + this.pitchInc, this.startingPitch);
						}
						source.pitch = pitch;
					}
					else
					{
						source.pitch = this.startingPitch;
					}
				}
			}
		}
	}
	/// <summary>
	/// The shake sound is restarted only when the amount changes, and a new one plays only for
	/// amounts above 0. The position offset is always recomputed along the toy's right axis.
	/// </summary>
	private void UpdateShake(float shakeAmount)
	{
		if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist() != null && this._currentShakeAmount != this._lastShakeAmount)
		{
			AudioController.Stop("tattle_shake");
			if (this._currentShakeAmount > 0f)
			{
				AudioController.Play("tattle_shake", this.tattletail.transform, this._currentShakeAmount, 0f, 0f);
			}
		}
		this._shakeOffset = Utils.GetSineOffsetPosition(Vector3.zero, this.tattletail.transform.right, this.shakeDist, this.shakeOmega, shakeAmount);
	}
	/// <summary>
	/// Leashes the spring position to at most maxDist from the target before running the spring.
	/// Example: at distance 0.8 with maxDist 0.5 the position jumps 0.3 towards the target. The
	/// shake offset is added only to the transform, not to the spring state.
	/// </summary>
	private void UpdateMovement(Transform target, float maxDist, float springAng, float springDamp)
	{
		this.positionSpring.TargetValue = target.position;
		float distance = Vector3.Distance(this.positionSpring.CurrentPos, target.position);
		if (distance > maxDist)
		{
			Vector3 pull = target.position - this.positionSpring.CurrentPos;
			pull = pull.normalized;
			pull *= distance - maxDist;
			this.positionSpring.CurrentPos += pull;
		}
		this.positionSpring.AngularFrequency = springAng;
		this.positionSpring.DampingRatio = springDamp;
		this.positionSpring.Update();
		this.tattletail.transform.position = this.positionSpring.CurrentPos + this._shakeOffset;
		this.tattletail.transform.rotation = Quaternion.Slerp(this.tattletail.transform.rotation, target.rotation, this.rotationEaseSpeed * Time.deltaTime);
	}
}
