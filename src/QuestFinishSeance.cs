/*
 * Runs the closing seance as a timed sequence started by StartQuest. First a shatter sound plays
 * and the lights go out. After lightsTimeOff the seance effects, house lights, listed lights and
 * candles go dark, and after presentsTime the scene swaps to the presents and the lights return.
 * After lightsTimeOn_2 the basement stairs door is set and the quest completes. While
 * forceFlashlightOff is set, Update kills the flashlight every frame, so it stays dark through the
 * first two waits, and CompleteQuest removes only this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestFinishSeance : QuestBase
{
  public string questName;
  public List<GameObject> lights;
  public GameObject presentsHolder;

  public float lightsTimeOff = 3;
  public float presentsTime = 2;
  public float lightsTimeOn_2 = 3;

  public List<GameObject> objectsToDeactivate;

  public ParticleSystem particles;
  public ParticleSystem particlesB;

  public Candle[] candles;

  /// <summary>
  /// Set for the dark stretch of WaitForCompletion, from lights-out until the presents appear.
  /// </summary>
  bool forceFlashlightOff;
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

  /// <summary>
  /// fromAutoComplete is ignored, so even an auto-completing run plays the whole timed sequence.
  /// </summary>
  public override void StartQuest(bool fromAutoComplete = false)
  {
    base.StartQuest(false);
    StartCoroutine(WaitForCompletion());
  }

  public override void CompleteQuest()
  {
    base.CompleteQuest();
    Destroy(this);
  }

  IEnumerator WaitForCompletion()
  {
    AudioController.Play("shatter", RM.fpsController.transform);
    RM.lightsController.RequestLightsOut();
    forceFlashlightOff = true;

    yield return new WaitForSeconds(lightsTimeOff);

    particles.Stop();
    particlesB.Stop();

    // Looked up on each run rather than kept in a field.
    var house = FindObjectOfType<HouseManager>();
    house.SetLight(HouseManager.LightType.Pentagram, false);

    // These six lights are on only while UpdateMaxLightValues runs and are switched off again in
    // the same frame, so the player never sees them lit.
    house.SetLight(HouseManager.LightType.BasementMainRoom, true);
    house.SetLight(HouseManager.LightType.BasementHallwayToMainRoom, true);
    house.SetLight(HouseManager.LightType.BasementSteps, true);
    house.SetLight(HouseManager.LightType.KidBedroom, true);
    house.SetLight(HouseManager.LightType.Foyer, true);
    house.SetLight(HouseManager.LightType.ChristmasTree, true);
    RM.lightsController.UpdateMaxLightValues();

    house.SetLight(HouseManager.LightType.BasementMainRoom, false);
    house.SetLight(HouseManager.LightType.BasementHallwayToMainRoom, false);
    house.SetLight(HouseManager.LightType.BasementSteps, false);
    house.SetLight(HouseManager.LightType.KidBedroom, false);
    house.SetLight(HouseManager.LightType.Foyer, false);
    house.SetLight(HouseManager.LightType.ChristmasTree, false);

    for (int i = 0; i < lights.Count; i++)
    {
      lights[i].SetActive(false);
    }

    for (int i = 0; i < candles.Length; i++)
    {
      candles[i].SetCandle(false);
    }

    yield return new WaitForSeconds(presentsTime);

    // Flashlight control returns at the same moment the presents and lights come back on.
    forceFlashlightOff = false;

    for (int i = 0; i < objectsToDeactivate.Count; i++)
    {
      objectsToDeactivate[i].SetActive(false);
    }
    presentsHolder.SetActive(true);

    RM.lightsController.RequestLightsOn();
    AudioController.StopMusic();
    AudioController.Play("music_sting_ending", RM.fpsController.transform);

    yield return new WaitForSeconds(lightsTimeOn_2);
    house.SetDoor(HouseManager.DoorType.BasementSteps, true);

    // With the defaults, completion comes about 3 + 2 + 3 = 8 seconds after start.
    RM.questOrder.CompleteCurrentQuest(gameObject);
  }
}
