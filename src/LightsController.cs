/*
 * Fades the scene's house lights out, or back in, over a few seconds with random flicker, and runs
 * a caller's callback when the fade ends. UpdateMaxLightValues records every enabled HouseLight
 * light and its intensity. The fade-out takes that record first if none exists, and both fades
 * scale intensities against it. Only one fade runs at a time: a request made while
 * currentLightsRoutine is set logs an error and is dropped. While either fade runs, a looping
 * danger sound plays at the player, and the fade-out holds the flashlight's charge until it
 * finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightsController : MonoBehaviour
{
	public delegate void LightsCallback();

	private float lightsFadeOutTime = 3.0f;
	private float lightsFadeInTime = 3.0f;
	/// <summary>
	/// Non-null while a fade coroutine runs; both request methods treat it as the busy flag.
	/// </summary>
	private Coroutine currentLightsRoutine;
	private LightsCallback currentCallback;

	private bool lightValuesUpdated;
	private bool lightsOn = true;
	private List<Light> lights = new List<Light>();
	/// <summary>
	/// Intensity each light had when recorded; both fades treat it as that light's maximum.
	/// </summary>
	private Dictionary<Light, float> lightValueDict = new Dictionary<Light, float>();

	/// <summary>
	/// Rebuilds the record from scratch. Lights that are disabled at this moment are left out, so
	/// later fades do not touch them.
	/// </summary>
	public void UpdateMaxLightValues()
	{
		lights.Clear();
		lightValueDict.Clear();

		var houseLights = Object.FindObjectsOfType<HouseLight>();

		for (int i = 0; i < houseLights.Length; i++)
		{
			if (houseLights[i].GetLight().enabled)
			{
				lights.Add(houseLights[i].GetLight());
				lightValueDict[houseLights[i].GetLight()] = houseLights[i].GetLight().intensity;
			}
		}

		lightValuesUpdated = true;
	}

	public bool AreLightsOn()
	{
		return lightsOn;
	}

	public void RequestLightsOut(LightsCallback callback = null)
	{
		if (currentLightsRoutine != null)
		{
			Debug.LogError("Already messing with the lights.");
			return;
		}

		// If the lights are already off, the callback runs at once, inside this call, and no fade
		// starts.
		if (!AreLightsOn())
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}

		currentCallback = callback;
		currentLightsRoutine = StartCoroutine(EaseOutLightsRoutine(OnLightsRoutineFinished));
	}

	public void RequestLightsOn(LightsCallback callback = null)
	{
		if (currentLightsRoutine != null)
		{
			Debug.LogError("Already messing with the lights.");
			return;
		}

		currentCallback = callback;
		currentLightsRoutine = StartCoroutine(EaseInLightsRoutine(OnLightsRoutineFinished));
	}

	private void OnLightsRoutineFinished()
	{
		// Cleared before the callback runs, so the callback may start another fade without being
		// rejected as busy.
		currentLightsRoutine = null;
		if (currentCallback != null)
		{
			// The stored callback is copied and cleared first, so a request made inside the
			// callback can store its own callback without it being wiped afterwards.
			var callback = currentCallback;
			currentCallback = null;
			callback();
		}
	}

	private IEnumerator EaseOutLightsRoutine(LightsCallback callback)
	{
		if (!lightValuesUpdated)
		{
			UpdateMaxLightValues();
		}

		RM.flashlight.KillLight(false);
		RM.flashlight.FreezeCharge();

		var finishedIndices = new List<int>();

		var timer = lightsFadeOutTime;
		while (timer >= 0.0f)
		{
			// t falls from 1 to 0, and Mathf.Min(t * 2, 1) keeps the full flicker range for the
			// first half. For example, with a 3 s fade at timer 0.75, t is 0.25 and the top of the
			// range is half the light's maximum.
			var t = timer / lightsFadeOutTime;

			if (!AudioController.IsPlaying("flashlight_danger"))
			{
				AudioController.Play("flashlight_danger", RM.fpsController.transform);
			}

			for (int i = 0; i < lights.Count; i++)
			{
				if (finishedIndices.Contains(i)) continue;

				if (Random.value < 0.7f)
				{
					lights[i].intensity = Random.Range(0.01f, lightValueDict[lights[i]] * Mathf.Min(t * 2.0f, 1.0f));
				}

				// Each frame, each light has a small chance of going dark early and playing its
				// die sound. Such lights are skipped from then on, and in the later die-sound
				// loop, so each light plays that sound once.
				if (Random.value < 0.002f)
				{
					lights[i].intensity = 0.0f;
					finishedIndices.Add(i);

					AudioController.Play("flashlight_die", lights[i].transform);
				}
			}

			yield return 0;
			timer -= 1.0f * Time.deltaTime;
		}

		// Every recorded light ends disabled, whatever its last flicker value was.
		for (int i = 0; i < lights.Count; i++)
		{
			lights[i].enabled = false;
		}
		AudioController.Stop("flashlight_danger");

		for (int i = 0; i < lights.Count; i++)
		{
			if (!finishedIndices.Contains(i))
				AudioController.Play("flashlight_die", lights[i].transform);
		}

		RM.flashlight.UnfreezeCharge();

		lightsOn = false;

		if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator EaseInLightsRoutine(LightsCallback callback)
	{
		// Set before the fade starts, so AreLightsOn reports true during the fade-in.
		lightsOn = true;

		var finishedIndices = new List<int>();
		for (int i = 0; i < lights.Count; i++)
		{
			lights[i].enabled = true;
		}

		var timer = lightsFadeInTime;
		while (timer >= 0.0f)
		{
			// t climbs from 0 to 1, and the lower bound reaches the maximum by halfway, so the
			// flicker narrows towards full brightness.
			var t = 1.0f - (timer / lightsFadeInTime);

			if (!AudioController.IsPlaying("flashlight_danger"))
			{
				AudioController.Play("flashlight_danger", RM.fpsController.transform);
			}

			for (int i = 0; i < lights.Count; i++)
			{
				if (finishedIndices.Contains(i)) continue;

				if (Random.value < 0.7f)
				{
					lights[i].intensity = Random.Range(lightValueDict[lights[i]] * Mathf.Min(t * 2.0f, 1.0f), lightValueDict[lights[i]]);
				}

				if (Random.value < 0.002f)
				{
					lights[i].intensity = lightValueDict[lights[i]];
					finishedIndices.Add(i);
				}
			}

			yield return 0;
			timer -= 1.0f * Time.deltaTime;
		}

		// Every light is set back to its recorded intensity, whether or not it finished early.
		for (int i = 0; i < lights.Count; i++)
		{
			lights[i].intensity = lightValueDict[lights[i]];
		}

		AudioController.Stop("flashlight_danger");

		if (callback != null)
		{
			callback();
		}
	}
}
