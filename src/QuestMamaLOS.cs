/*
 * Completes when the player has looked at this object for lookTime seconds in total, or walks
 * within forceCompletionDistance of it. Each frame, Update loops an optional idle sound, turns the
 * head through Mama.UpdateHeadFacing and checks for completion. A long enough look kills the
 * flashlight and freezes its charge; after waitTime seconds a run sound plays, the quest completes
 * and the charge is unfrozen. Coming close does the same at once, and CompleteQuest restores the
 * lights and destroys the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMamaLOS : QuestBase
{
  public string questName;
  public Transform headTransform;

  /// <summary>
  /// Once set, CheckForCompletion only zeroes the flashlight light timer while the player keeps
  /// looking, and starts nothing new.
  /// </summary>
  public bool hasSeenMama;

  public bool stopMusic;

  public int waitTime = 3;

  /// <summary>
  /// Counts down only on frames where the player can see the position and is not reset on looking
  /// away; with the default 2, four half-second glances are enough to trigger.
  /// </summary>
  public float lookTime = 2;
  public float forceCompletionDistance = 3.0f;

  public string playIdleSound;

	void Start () {
	}

  public override string GetDisplayString()
  {
    return questName;
  }

  void Update()
  {
    if (GS.levelInitialized == true && gameObject.activeInHierarchy == true)
    {
      // Restarts the idle sound whenever it is not playing, so it loops for as long as this object
      // updates.
      if (playIdleSound != string.Empty && AudioController.IsPlaying(playIdleSound) == false)
        AudioController.Play(playIdleSound, transform);
    }

    Mama.UpdateHeadFacing(headTransform);
    CheckForCompletion();
  }

  public override void CompleteQuest()
  {
    base.CompleteQuest();

    RM.lightsController.RequestLightsOn();

    if (playIdleSound != string.Empty)
      AudioController.Stop(playIdleSound);

    // Destroys the object rather than only the component, which also ends the idle sound restarts
    // in Update.
    Destroy(gameObject);
  }

  void CheckForCompletion()
  {
    if (RM.fpsController == null)
      return;

    if (hasSeenMama == true)
    {
      if (LOSUtil.CanPlayerSeePos(transform.position, PatrolNode.GetVisObjOff(), false) == true)
        RM.flashlight.ZeroOutLightTimer();
      return;
    }

    if (LOSUtil.CanPlayerSeePos(transform.position, PatrolNode.GetVisObjOff(), false) == true)
    {
      lookTime -= Time.deltaTime;
      if (lookTime <= 0.0f)
      {
        // Infinity keeps the countdown from ever reaching zero again.
        lookTime = float.PositiveInfinity;
        hasSeenMama = true;
        RM.flashlight.KillLight(true);
        RM.flashlight.FreezeCharge();

        StartCoroutine(WaitForCompletion());
      }
    }

    // Skips the waitTime delay and completes in the same frame.
    if (Vector3.Distance(RM.fpsController.transform.position, transform.position) < forceCompletionDistance)
    {
      lookTime = float.PositiveInfinity;
      hasSeenMama = true;
      RM.flashlight.KillLight(true);
      RM.flashlight.FreezeCharge();

      AudioController.Play("mama_run", gameObject.transform.position);
      RM.questOrder.CompleteCurrentQuest(gameObject);

      RM.flashlight.UnfreezeCharge();
      if (stopMusic)
      {
        AudioController.StopMusic();
      }
    }
  }

  IEnumerator WaitForCompletion()
  {
    yield return new WaitForSeconds(waitTime);
    AudioController.Play("mama_run", gameObject.transform.position);
    RM.questOrder.CompleteCurrentQuest(gameObject);

    RM.flashlight.UnfreezeCharge();
    if (stopMusic)
    {
      AudioController.StopMusic();
    }
  }
}
