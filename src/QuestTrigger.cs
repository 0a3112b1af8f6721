/*
 * Completes when any collider whose root object is the player enters this object's trigger.
 * AutoComplete instead fires an attached Trigger manually, if there is one, and completes
 * directly. CompleteQuest removes this component so later entries do nothing.
 */
using UnityEngine;

public class QuestTrigger : QuestBase
{
  public string questName;

  public override string GetDisplayString()
  {
    return questName;
  }

  void OnTriggerEnter(Collider other)
  {
    if (RM.fpsController == null)
      return;

    // Comparing root objects lets any child collider of the player count.
    if (other.transform.root.gameObject == RM.fpsController.gameObject)
    {
      RM.questOrder.CompleteCurrentQuest(gameObject);
    }
  }

  public override void AutoComplete()
  {
    Trigger trigger = GetComponent<Trigger>();

    if (trigger != null)
      trigger.ManualTrigger(true);

    RM.questOrder.CompleteCurrentQuest(gameObject);
  }

  public override void CompleteQuest()
  {
    base.CompleteQuest();
    Destroy(this);
  }
}
