/*
 * Runs a four-state cycle that switches the hostile phase on and off: INACTIVE, ACTIVATING,
 * ACTIVE, DEACTIVATING. In automatic mode it waits out a minimum time taken from the level's
 * MamaSpawnerInfo, then rolls a chance about once a second; a success starts a transition.
 * Activation starts music and fog and asks the lights controller for a blackout, and the state
 * becomes ACTIVE only in that fade's callback. Deactivation reverses this and returns to INACTIVE
 * once the lights are back on. ForceManualSpawn stops the automatic rolls, and nothing in this
 * class turns them back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-level tuning. Each curve is evaluated at the current total quest completion.
/// </summary>
[System.Serializable]
public class MamaSpawnerInfo
{
	public AnimationCurve secondaryActivationMin;
	public AnimationCurve deactivationMin;
	public AnimationCurve activationChance;
	public AnimationCurve deactivationChance;

	public bool spawnMama = true;

	/// <summary>
	/// Used as the wait before the first activation only; later waits come from
	/// secondaryActivationMin.
	/// </summary>
	public float initialActivationMin = 10.0f;
	/// <summary>
	/// While a quest is active, the activation wait is divided by this value and the activation
	/// chance multiplied by it. A value of 2 halves the wait and doubles the chance.
	/// </summary>
	public float questActiveActivationMultiplier = 2.0f;
	/// <summary>
	/// Applied the same way to deactivation. A value of 0.5 doubles the wait, since dividing by 0.5
	/// doubles it, and halves the chance.
	/// </summary>
	public float questActivateDeactivationMultiplier = 0.5f;
}

public class MamaSpawner : MonoBehaviour
{
	private enum ActivationState
	{
		INACTIVE,
		ACTIVATING,
		ACTIVE,
		DEACTIVATING
	}

	private ActivationState currentActivationState;
	private MamaSpawnerInfo spawnerInfo;
	private float tryActivationTimerMax = 1.0f;
	private float tryDeactivationTimerMax = 1.0f;
	private float currentDeactivationTimer;
	private float currentActivationTimer;
	private bool hasActivated;

	/// <summary>
	/// Both try timers start at 0, so the first roll happens on the same frame the minimum wait is
	/// reached.
	/// </summary>
	private float tryActivationTimerCurrent;
	private float tryDeactivationTimerCurrent;

	// fog
	private float particlesFadeInTime = 3.0f;
	private float particlesFadeOutTime = 3.0f;
	private GameObject fogParticles;
	private HxVolumetricParticleSystem densityController;
	private float maxDensity;

	private bool manualSpawnMode;
	private bool needsDeactivation;

	private void Awake()
	{
		spawnerInfo = Utils.GetLevelFlow().GetLevelByEnum(GD.currentLevel).mamaSpawnerInfo;

		fogParticles = GameObject.FindGameObjectWithTag("Fog");
		densityController = fogParticles.GetComponent<HxVolumetricParticleSystem>();
		maxDensity = densityController.DensityStrength;

		SetUpMusic();
	}

	private void Update()
	{
		if (!spawnerInfo.spawnMama) return;

		if (!manualSpawnMode)
			IncrementTimers();
		else
		{
			// In manual mode, a deactivation recorded during ACTIVATING runs as soon as the state
			// reaches ACTIVE.
			if (needsDeactivation && currentActivationState == ActivationState.ACTIVE)
				StartDeactivation();
		}
	}

	public void ForceManualSpawn()
	{
		manualSpawnMode = true;
		// An active phase ends at once, and an activating one is marked to end when it arrives.
		// INACTIVE and DEACTIVATING are left alone.
		if (currentActivationState == ActivationState.ACTIVE)
			StartDeactivation();
		else if (currentActivationState == ActivationState.ACTIVATING)
			needsDeactivation = true;
	}

	private void IncrementTimers()
	{
		switch (currentActivationState)
		{
		case ActivationState.INACTIVE:
			CheckForActivation();
			break;
		case ActivationState.ACTIVATING:
			break;
		case ActivationState.ACTIVE:
			CheckForDeactivation();
			break;
		case ActivationState.DEACTIVATING:
			break;
		}
	}

	private void CheckForActivation()
	{
		var questProgress = RM.questOrder.GetTotalCompletionPercentage();
		float minActivationTime;

		if (hasActivated)
			minActivationTime = spawnerInfo.secondaryActivationMin.Evaluate(questProgress);
		else
			minActivationTime = spawnerInfo.initialActivationMin;
		
		if (RM.questOrder.IsQuestActive())
			minActivationTime /= spawnerInfo.questActiveActivationMultiplier;

		// The timer stops growing once it reaches the wait and is reset only in Activate. For
		// example, with a 10 s wait, every INACTIVE second after the tenth gets a roll until one
		// succeeds.
		if (currentActivationTimer < minActivationTime)
		{
			currentActivationTimer += Time.deltaTime;

			if (currentActivationTimer < minActivationTime)
			{
				return;
			}
		}

		tryActivationTimerCurrent -= Time.deltaTime;
		if (tryActivationTimerCurrent <= 0.0f)
		{
			TryActivation();
		}
	}

	private void CheckForDeactivation()
	{
		var questProgress = RM.questOrder.GetTotalCompletionPercentage();
		var minDeactivationTime = spawnerInfo.deactivationMin.Evaluate(questProgress);
		if (RM.questOrder.IsQuestActive())
			minDeactivationTime /= spawnerInfo.questActivateDeactivationMultiplier;

		if (currentDeactivationTimer < minDeactivationTime)
		{
			currentDeactivationTimer += Time.deltaTime;

			if (currentDeactivationTimer < minDeactivationTime)
			{
				return;
			}
		}

		tryDeactivationTimerCurrent -= Time.deltaTime;
		if (tryDeactivationTimerCurrent <= 0.0f)
		{
			TryDeactivation();
		}
	}

	private void TryActivation()
	{
		var questProgress = RM.questOrder.GetTotalCompletionPercentage();
		var activationChance = spawnerInfo.activationChance.Evaluate(questProgress);

		if (RM.questOrder.IsQuestActive())
			activationChance *= spawnerInfo.questActiveActivationMultiplier;

		// After the quest multiplier the chance can exceed 1; in that case every roll succeeds.
		if (Random.value <= activationChance)
		{
			StartActivation();
		}
		else
		{
			// A failed roll waits tryActivationTimerMax, 1 s, before the next one. A success
			// leaves the try timer at or below zero, so the next inactive period rolls as soon as
			// its wait ends.
			tryActivationTimerCurrent = tryActivationTimerMax;
		}
	}

	private void TryDeactivation()
	{
		var questProgress = RM.questOrder.GetTotalCompletionPercentage();
		var deactivationChance = spawnerInfo.deactivationChance.Evaluate((questProgress));

		if (RM.questOrder.IsQuestActive())
			deactivationChance *= spawnerInfo.questActivateDeactivationMultiplier;

		if (Random.value <= deactivationChance)
		{
			StartDeactivation();
		}
		else
		{
			tryDeactivationTimerCurrent = tryDeactivationTimerMax;
		}
	}

	public void StartActivation()
	{
		// Ignored unless INACTIVE, so repeated calls during a transition do nothing.
		if (currentActivationState != ActivationState.INACTIVE) return;
		currentActivationState = ActivationState.ACTIVATING;

		AudioController.Play("mama_music");
		StartCoroutine(EaseInFogRoutine());
		RM.tattletail.RequestTalk("tt_warning", true, TattletailAnimator.Macro.TalkScared);

		// Activate runs when the blackout finishes. If the lights are already off,
		// RequestLightsOut calls it immediately.
		RM.lightsController.RequestLightsOut(Activate);
	}

	public void StartDeactivation()
	{
		// During ACTIVATING this only records the request; from INACTIVE or DEACTIVATING it does
		// nothing.
		if (currentActivationState != ActivationState.ACTIVE)
		{
			if (currentActivationState == ActivationState.ACTIVATING)
				needsDeactivation = true;
			return;
		}

		needsDeactivation = false;
		// The manager is deactivated at the start of the transition, before the lights come back
		// on.
		RM.mamaManager.DeactivateMama();
		currentActivationState = ActivationState.DEACTIVATING;

		AudioController.Stop("mama_music");
		StartCoroutine(EaseOutFogRoutine());
		RM.tattletail.RequestTalk("tt_laugh", true);

		RM.lightsController.RequestLightsOn(Deactivate);
	}

	private void Activate()
	{
		// Resetting the activation timer here leaves it at zero for the next INACTIVE period;
		// Deactivate does the same for the deactivation timer.
		currentActivationTimer = 0.0f;

		RM.mamaManager.ActivateMama();
		currentActivationState = ActivationState.ACTIVE;
		hasActivated = true;
	}

	private void Deactivate()
	{
		currentDeactivationTimer = 0.0f;

		currentActivationState = ActivationState.INACTIVE;
	}

	/// <summary>
	/// The music is made fully 2D with spatialBlend 0, with a 500 max distance. The die and danger
	/// sounds are made fully 3D with a 50 max distance.
	/// </summary>
	private void SetUpMusic()
	{
		var item = AudioController.GetAudioItem("mama_music");

		item.overrideAudioSourceSettings = true;
		item.audioSource_MaxDistance = 500.0f;
		item.spatialBlend = 0.0f;

		item = AudioController.GetAudioItem("flashlight_die");

		item.overrideAudioSourceSettings = true;
		item.audioSource_MaxDistance = 50.0f;
		item.spatialBlend = 1.0f;

		item = AudioController.GetAudioItem("flashlight_danger");

		item.overrideAudioSourceSettings = true;
		item.audioSource_MaxDistance = 50.0f;
		item.spatialBlend = 1.0f;
	}

	private void StopMusic()
	{
		AudioController.StopMusic();
	}

	private IEnumerator EaseInFogRoutine()
	{
		fogParticles.GetComponent<ParticleSystem>().Play();
		densityController.DensityStrength = 0.0f;

		var timer = particlesFadeInTime;
		while (timer >= 0.0f)
		{
			// t rises linearly from 0 to 1, taking density from 0 toward maxDensity over
			// particlesFadeInTime.
			var t = 1.0f - (timer / particlesFadeInTime);

			densityController.DensityStrength = maxDensity * t;

			yield return 0;
			timer -= 1.0f * Time.deltaTime;
		}
	}

	private IEnumerator EaseOutFogRoutine()
	{
		var timer = particlesFadeOutTime;
		while (timer >= 0.0f)
		{
			var t = timer / particlesFadeOutTime;

			densityController.DensityStrength = maxDensity * t;

			yield return 0;
			timer -= 1.0f * Time.deltaTime;
		}

		// The particles stop only after the density has faded out.
		fogParticles.GetComponent<ParticleSystem>().Stop();
	}
}
