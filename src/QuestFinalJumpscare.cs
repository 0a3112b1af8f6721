/*
 * Ends the level. Starting the quest runs a coroutine that blocks input, plays a run sound after
 * 1.5 s, and 0.3 s later turns off every Light it finds, turns on scaryLight and starts the
 * jumpscare. When the jumpscare finishes, the level achievement unlocks, input comes back and the
 * Credits scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuestFinalJumpscare : QuestBase
{
	public Light scaryLight;
	public override string GetDisplayString()
	{
		return base.gameObject.GetComponent<Interactable>().quest + "\n" + base.gameObject.GetComponent<Interactable>().task;
	}
	public override void StartQuest(bool fromAutoComplete = false)
	{
		base.StartQuest(false);
		base.StartCoroutine(this.FinalScare());
	}
	private IEnumerator FinalScare()
	{
		GS.acceptInput = false;
		yield return new WaitForSeconds(1.5f);
		AudioController.Play("mama_run", Camera.main.transform, 10f, 0f, 0f);
		yield return new WaitForSeconds(0.3f);
		foreach (Light sceneLight in UnityEngine.Object.FindObjectsOfType<Light>())
		{
			sceneLight.enabled = false;
		}
		// Enabled after the loop, because the loop may have switched this light off too.
		this.scaryLight.enabled = true;
		RM.jumpscare.DoJumpscare(this.OnJumpscareFinished);
		yield break;
	}
	private void OnJumpscareFinished()
	{
		Achievements.UnlockAchievementForLevel(LevelEnum._8_Christmas);
		GS.acceptInput = true;
		SceneManager.LoadScene("Credits");
	}
}
