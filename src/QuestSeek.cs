/*
 * Makes a hidden friend findable. Starting activates the object, enables its Interactable and an
 * optional extra object, and Update then plays chatter with the talk animation at random gaps
 * until CompleteQuest stops it. AutoComplete performs the same setup, forces the Interactable to
 * complete, completes the quest and fires the object named ConvoStopTrigger if one exists.
 */
using System;
using UnityEngine;

public class QuestSeek : QuestBase
{
  public GameObject activateOnStart;

  bool isActive;

  /// <summary>
  /// Starts at 0, so the first chatter plays on the first active frame.
  /// </summary>
  float currentDelay;
  float randDelayMin = 3;
  float randDelayMax = 8;

  void Update()
  {
    if (isActive == false)
      return;

    // The countdown pauses while chatter plays, so each 3 to 8 second gap runs from the end of the
    // previous line.
    if (AudioController.IsPlaying("tt_hide_chatter") == true)
      return;

    if (currentDelay <= 0)
    {
      currentDelay = UnityEngine.Random.Range(randDelayMin, randDelayMax);
      AudioController.Play("tt_hide_chatter", gameObject.transform);
      gameObject.GetComponentInChildren<TattletailAnimator>().PlayMacro(TattletailAnimator.Macro.Talk);
    }
    else
    {
      currentDelay -= Time.deltaTime;
    }
  }

  public override string GetDisplayString()
  {
    return gameObject.GetComponent<Interactable>().quest + "\n" + gameObject.GetComponent<Interactable>().task;
  }

  public override void StartQuest(bool fromAutoComplete = false)
  {
    base.StartQuest(false);
    isActive = true;

    gameObject.SetActive(true);

    gameObject.GetComponent<Interactable>().InitializeTask();
    gameObject.GetComponent<Interactable>().currentState = Interactable.State.Enabled;

    if (activateOnStart != null)
      activateOnStart.SetActive(true);
  }

  /// <summary>
  /// isActive is not set here, so no chatter plays during replay.
  /// </summary>
  public override void AutoComplete()
  {
    gameObject.SetActive(true);

    gameObject.GetComponent<Interactable>().InitializeTask();
    gameObject.GetComponent<Interactable>().currentState = Interactable.State.Enabled;

    if (activateOnStart != null)
      activateOnStart.SetActive(true);

    gameObject.GetComponent<Interactable>().OnInteractComplete(true);

    RM.questOrder.CompleteCurrentQuest(gameObject);

    // Found by name across the scene; nothing happens if no such object exists.
    GameObject trigger = GameObject.Find("ConvoStopTrigger");
    if (trigger != null)
      trigger.GetComponent<Trigger>().ManualTrigger(true);
  }

  public override void CompleteQuest()
  {
    AudioController.Stop("tt_hide_chatter");
    isActive = false;
    base.CompleteQuest();
  }
}
