/*
 * Interrupts the seance. On start the mama manager begins activation and one candle set is hidden
 * while another is shown; after timeToWait seconds (5 by default) the quest completes itself.
 * fromAutoComplete is ignored, so the candle swap and wait happen on every start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestInterruptSeance : QuestBase
{
  public string questName;

  public float timeToWait = 5;

  public List<GameObject> candlesToToggleOff = new List<GameObject>();
  public List<GameObject> candlesToToggleOn = new List<GameObject>();

  public override string GetDisplayString()
  {
    return questName;
  }

  public override void StartQuest(bool fromAutoComplete = false)
  {
    base.StartQuest(false);

    RM.mamaManager.StartActivation();

    // The off list is handled first, so an object in both lists ends up active.
    for (int i = 0; i < candlesToToggleOff.Count; i++)
    {
      candlesToToggleOff[i].SetActive(false);
    }
    for (int i = 0; i < candlesToToggleOn.Count; i++)
    {
      candlesToToggleOn[i].SetActive(true);
    }

    StartCoroutine(WaitForCompletion());
  }
  
  public override void CompleteQuest()
  {
    base.CompleteQuest();
    Destroy(this);
  }

  IEnumerator WaitForCompletion()
  {
    yield return new WaitForSeconds(timeToWait);
    RM.questOrder.CompleteCurrentQuest(gameObject);
  }
}
