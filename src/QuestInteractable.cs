/*
 * Turns an Interactable on the same object into a quest. Starting enables it and shows its quest
 * and task text, losing to another quest of the same step hides it, and completion can disable it.
 * AutoComplete replays a chain of interactables without player input, forcing each to complete and
 * following to the next one it reveals, until it reaches one whose actions include CompleteQuest.
 */
using UnityEngine;

public class QuestInteractable : QuestBase
{
  public bool disableInteractableOnCompletion = true;

  public override void StartQuest(bool fromAutoComplete = false)
  {
    base.StartQuest(false);
    gameObject.GetComponent<Interactable>().InitializeTask();
    gameObject.GetComponent<Interactable>().currentState = Interactable.State.Enabled;
  }

  public override string GetDisplayString()
  {
    return gameObject.GetComponent<Interactable>().quest + "\n" + gameObject.GetComponent<Interactable>().task;
  }

  public override void OnAlternativeQuestComplete()
  {
    base.OnAlternativeQuestComplete();
    gameObject.GetComponent<Interactable>().currentState = Interactable.State.Hidden;
  }

  public override void AutoComplete()
  {
    // Each pass starts the interactable, forces its completion, then checks its action list. If
    // CompleteQuest is absent, the next link is the Interactable on setObjectActiveOnInteract,
    // else one among that object's children. When no such object is set, the next link is the
    // first other Interactable among this one's children. For example, a door whose completion
    // activates a key object whose own actions include CompleteQuest stops after two passes.
    Interactable firstInteractable = gameObject.GetComponent<Interactable>();
    Interactable nextInteractable = firstInteractable;
    bool finished = false;

    while (!finished)
    {
      nextInteractable.StartBehavior();
      nextInteractable.ConditionUpdate();
      nextInteractable.OnInteractComplete(true); //First, call the original (or next) interactable to complete.
      nextInteractable.ConditionUpdate();

      for (int j = 0; j < nextInteractable.actions.interactActions.Length; j++) //Second, check if it completed the quest.
      {
        if (nextInteractable.actions.interactActions[j] == InteractableActions.Actions.CompleteQuest)
        {
          finished = true;
          break;
        }
      }

      if (finished == false)
      {
        if (nextInteractable.setObjectActiveOnInteract != null)
        {
          Interactable activeInteractable = nextInteractable.setObjectActiveOnInteract.GetComponent<Interactable>();

          if (activeInteractable != null)
          {
            nextInteractable = activeInteractable;
            continue;
          }
          else
          {
            activeInteractable = nextInteractable.setObjectActiveOnInteract.GetComponentInChildren<Interactable>();

            if (activeInteractable != null)
            {
              nextInteractable = activeInteractable;
              continue;
            }
            else
            {
              // A dead end still falls through to CompleteCurrentQuest below, so the quest order
              // advances even when the chain was not fully replayed.
              Debug.LogError("Could not find valid interactable to complete this quest.");
              break;
            }
          }
        }
        else
        {
          // GetComponentsInChildren also lists this object itself, which is passed over.
          Interactable currentInteractable = nextInteractable;
          nextInteractable = System.Array.Find(currentInteractable.GetComponentsInChildren<Interactable>(), i => i != currentInteractable); //Lastly, check to see if something was set active.

          if (nextInteractable == null)
          {
            Debug.LogError("Could not find valid interactable to complete this quest.");
            break;
          }
        }
      }
    }

    // Reached once after the loop, whether the walk finished or broke off.
    RM.questOrder.CompleteCurrentQuest(gameObject);
  }

  public override void CompleteQuest()
  {
    base.CompleteQuest();

    // Turns off the component itself, not just its state.
    if (disableInteractableOnCompletion == true)
      gameObject.GetComponent<Interactable>().enabled = false;
  }
}
