/*
 * Plays a hide scene in which the friend object says its line, is then replaced by an egg while
 * the mama spawner is set up, and after secondsToWait the mama is deactivated and the quest
 * completes. The spawner is set up either through a lights-out conversation or by starting
 * activation directly. AutoComplete jumps straight to the end state with no timing, sound or mama
 * activation, and both paths finish by calling CompleteCurrentQuest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestHide : QuestBase
{
  public string questName;
  public string subName;
  public bool createSpawner;
  public bool mamaConversation;
  public int secondsToWait;
  public GameObject friendToHide;
  public GameObject eggToActivate;
  public GameObject secondaryEggToActivate;

  public override string GetDisplayString()
  {
    return questName + "\n" + subName;
  }

  /// <summary>
  /// During checkpoint replay the coroutine is skipped; the quest order calls AutoComplete instead.
  /// </summary>
  public override void StartQuest(bool fromAutoComplete = false)
  {
    base.StartQuest(false);

    if (fromAutoComplete == false)
      StartCoroutine(WaitForCompletion());
  }

  public override void AutoComplete()
  {
    // Deactivate friend, show egg.
    friendToHide.SetActive(false);
    eggToActivate.SetActive(true);
    if (mamaConversation && secondaryEggToActivate != null)
      secondaryEggToActivate.SetActive(true);

    // The spawner is made manual whether or not this quest created it, matching the timed path.
    if (createSpawner == true)
      RM.mamaManager.CreateMamaSpawner();
    RM.mamaManager.MakeSpawnerManual();

    RM.questOrder.CompleteCurrentQuest(gameObject);
  }

  IEnumerator WaitForCompletion()
  {
    RM.tattletail.ShutUp();
    if (createSpawner == true)
      RM.mamaManager.CreateMamaSpawner();

    friendToHide.GetComponentInChildren<TattletailAnimator>().PlayMacro(TattletailAnimator.Macro.Talk);
    AudioController.Play("tt_no_peeking", friendToHide.transform.position);
    yield return new WaitForSeconds(3);
    RM.mamaManager.MakeSpawnerManual();

    // The two branches differ in order. With the conversation, the egg swap comes first and
    // activation waits until the conversation audio ends; without it, activation starts first and
    // the swap follows 3 seconds later. Only the conversation branch shows the secondary egg.
    if (mamaConversation)
    {
      RM.lightsController.RequestLightsOut();
      yield return new WaitForSeconds(3);

      friendToHide.SetActive(false);
      eggToActivate.SetActive(true);
      if (secondaryEggToActivate != null)
        secondaryEggToActivate.SetActive(true);

      AudioController.Play("mama_run", friendToHide.transform.position);

      yield return new WaitForSeconds(1);

      AudioController.Play("tt_mama_conversation", RM.fpsController.transform);
      // Polls once a second, so activation can begin up to a second after the audio ends.
      while (AudioController.IsPlaying("tt_mama_conversation"))
      {
        yield return new WaitForSeconds(1);
      }
      
      RM.mamaManager.StartActivation();
    }
    else
    {
      RM.mamaManager.StartActivation();
      yield return new WaitForSeconds(3);
      
      friendToHide.SetActive(false);
      eggToActivate.SetActive(true);

      AudioController.Play("mama_run", friendToHide.transform.position);
    }

    RM.tattletail.GiveBackTalkingPermission();

    // Counted from the end of the branch, so the plain branch totals 3 + 3 + secondsToWait seconds
    // before deactivation.
    yield return new WaitForSeconds(secondsToWait);

    // Deactivate mama.
    RM.mamaManager.RequestDeactivation();

    RM.questOrder.CompleteCurrentQuest(gameObject);
  }

  public override void CompleteQuest()
  {
    base.CompleteQuest();
    Destroy(this);
  }
}
