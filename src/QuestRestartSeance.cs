/*
 * Restarts the seance as a timed sequence with rising screen shake. On start the mama is
 * deactivated, particles play and a light shake begins, while a second coroutine plays barks at
 * random moments around the player. After lightsTimeOn_1 the tape starts looping and levitating,
 * the pentagram candle lights, and the shake strengthens at each third of timeToWait. At the end,
 * looping sounds are cancelled, barks stop and the quest completes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class QuestRestartSeance : QuestBase
{
  public string questName;
  public string songName;
  public GameObject vhs;

  bool forceFlashlightOff;

  public ParticleSystem particles;
  public Candle pentagramCandle;

  /// <summary>
  /// MamaBarks keeps running only while this is true; WaitForCompletion sets it at start and clears
  /// it before completing.
  /// </summary>
  bool waiting; //Used with MamaBarks.

  public float timeToWait = 30;
	public float lightsTimeOn_1 = 3;

  public List<StandaloneSound> soundsToCancel = new List<StandaloneSound>();
  
  void Update()
  {
    if (forceFlashlightOff)
    {
      RM.flashlight.KillLight(true);
    }
  }

  public override string GetDisplayString()
  {
    return questName;
  }

  public override void StartQuest(bool fromAutoComplete = false)
  {
    base.StartQuest(false);
    RM.mamaManager.RequestDeactivation();
    
    particles.Play();
    StartCoroutine(WaitForCompletion());

    RM.fpsController.RequestScreenshake(float.PositiveInfinity, 0.05f);
  }

  public override void CompleteQuest()
  {
    base.CompleteQuest();
    Destroy(this);
  }

  /// <summary>
  /// Counts a random delay drawn from barkRange down frame by frame, then plays a bark at a random
  /// point within 3 units of the player and draws a new delay.
  /// </summary>
  IEnumerator MamaBarks()
  {
    Vector2 barkRange = new Vector2(1, 4.5f);
    float timer = Utils.RandomFromRange(barkRange);

    while (waiting == true)
    {
      if (timer > 0)
      {
        timer -= 1*Time.deltaTime;
        yield return 0;
        continue;
      }
      else
      {
        AudioController.Play("mama_bark", RM.fpsController.transform.position + UnityEngine.Random.insideUnitSphere*3); 
        timer = Utils.RandomFromRange(barkRange);
      }
    }
  }

  IEnumerator WaitForCompletion()
  {
    waiting = true;
    StartCoroutine(MamaBarks());

    // With the defaults the shake steps are 0.05 at start, 0.1 at 3 s, 0.15 at 13 s, 0.185 at 23 s
    // and 0.2 at 33 s, just before completion.
    yield return new WaitForSeconds(lightsTimeOn_1);
    vhs.GetComponent<LoopVHSSound>().StartLoop();

    vhs.GetComponent<Animator>().enabled = true;
    vhs.GetComponent<Animator>().Play("levitateTransition");

    pentagramCandle.SetCandle(true);

    RM.fpsController.RequestScreenshake(float.PositiveInfinity, 0.1f);
    yield return new WaitForSeconds(timeToWait/3);
    RM.fpsController.RequestScreenshake(float.PositiveInfinity, 0.15f);
    yield return new WaitForSeconds(timeToWait/3);
    RM.fpsController.RequestScreenshake(float.PositiveInfinity, 0.185f);
    yield return new WaitForSeconds(timeToWait/3);
    RM.fpsController.RequestScreenshake(float.PositiveInfinity, 0.2f);

    //Cancel endless loop sound effects.
    for (int i = 0; i < soundsToCancel.Count; i++)
    {
      soundsToCancel[i].enabled = false;
    }

    // Cleared before completing so the bark coroutine ends on its next check.
    waiting = false;

    RM.questOrder.CompleteCurrentQuest(gameObject);
  }
}
