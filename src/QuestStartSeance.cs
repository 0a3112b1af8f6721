/*
 * Starts the seance. A song, particles and a steady shake run for timeToWait seconds, then the
 * lights go out and the flashlight is held off while a strong shake and a sting play for
 * lightsTime. The candle sets then swap under run sounds, flashlight control returns, the mama
 * spawner is created and activated quickly, and the quest completes. With the defaults, completion
 * comes about 15 + 3 + 0.666 + 0.666 ≈ 19.3 seconds after start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestStartSeance : QuestBase
{
  public string questName;
  public string songName;
  public GameObject candleSetOff;
  public GameObject candleSetHidden;

  public ParticleSystem particles;

  public GameObject vhs;

  public Candle pentagramCandle;

  bool forceFlashlightOff;

  public float timeToWait = 15;
  public float lightsTime = 3;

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
    AudioController.Play(songName, transform);
    particles.Play();

    RM.fpsController.RequestScreenshake(float.PositiveInfinity, 0.15f);

    StartCoroutine(WaitForCompletion());
  }

  public override void CompleteQuest()
  {
    base.CompleteQuest();
    Destroy(this);
  }

  /// <summary>
  /// The shake goes from 0.15 with no end time during the song to a request of 1 lasting lightsTime
  /// for the blackout.
  /// </summary>
  IEnumerator WaitForCompletion()
  {
    yield return new WaitForSeconds(timeToWait);
    AudioController.Stop(songName);
    particles.Stop();
    forceFlashlightOff = true;

    RM.lightsController.RequestLightsOut();

    RM.fpsController.RequestScreenshake(lightsTime, 1f);
    AudioController.Play("sting_scary");
    yield return new WaitForSeconds(lightsTime);

    if (pentagramCandle != null)
      pentagramCandle.SetCandle(false);

    candleSetOff.SetActive(false);

    AudioController.Play("mama_run_enter", transform);
    yield return new WaitForSeconds(0.666f);

    candleSetHidden.SetActive(true);

    AudioController.Play("mama_run", transform);
    yield return new WaitForSeconds(0.666f);

    // The flashlight stays forced off through both candle swaps.
    forceFlashlightOff = false;

    // The spawner is created, made manual, activated and hurried, in that order.
    RM.mamaManager.CreateMamaSpawner();
    RM.mamaManager.MakeSpawnerManual();
    RM.mamaManager.StartActivation();
    RM.mamaManager.QuickMama();

    RM.questOrder.CompleteCurrentQuest(gameObject);
  }
}
