/*
 * Drives the run's quest sequence. questList holds the steps, each naming a quest type, and quests
 * register themselves into availableQuests by type. ActivateNextQuest fills the current step with
 * one random registered quest of that type, or starts all of them at once when the step asks for
 * it. The quest later reports back through CompleteCurrentQuest, which finishes it, advances the
 * index and may start the next step. For a checkpoint, EnterCheckpointMode records the target
 * spawn, and StartQuesting then auto-completes steps until a started quest carries that spawn.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class QuestOrder : MonoBehaviour
{
	/// <summary>
	/// Index into questList of the step in progress; after the last step completes it equals
	/// questList.Count.
	/// </summary>
	int currentQuestIndex;
  QuestBase currentQuest;

  bool advanceToCheckpoint;
  string neededCheckpoint;

  public List<QuestInfo> questList = new List<QuestInfo>();

  /// <summary>
  /// Holds every quest of the step's type while an activate-all step runs, and is empty otherwise.
  /// </summary>
  List<QuestBase> possibleQuests = new List<QuestBase>();

  //Register all possible quests with this.
  //Sorted by quest type.
  Dictionary<QuestType, List<QuestBase>> availableQuests = new Dictionary<QuestType, List<QuestBase>>();

  /// <summary>
  /// Outside play mode the call is ignored, so nothing is registered from the editor.
  /// </summary>
  public void RegisterQuest(QuestBase quest)
  {
    if (Application.isPlaying == false)
      return;

    if (availableQuests.ContainsKey(quest.questType) == false)
      availableQuests[quest.questType] = new List<QuestBase>();
    
    availableQuests[quest.questType].Add(quest);
  }
  
  /// <summary>
  /// spawnID of the checkpoint on the most recently started quest that had one; StartQuesting
  /// compares it with neededCheckpoint.
  /// </summary>
  string storedCheckpoint = string.Empty;

  public bool IsFinalQuestActive()
  {
    return currentQuestIndex == questList.Count - 1;
  }

  public bool IsQuestActive()
  {
    return currentQuest != null;
  }

  /// <summary>
  /// For example, with 10 steps and index 4 this gives 0.4; it reaches 1 only after the last step
  /// completes.
  /// </summary>
  public float GetTotalCompletionPercentage()
  {
    return ((float)currentQuestIndex/(float)questList.Count);
  }

  public void StartQuesting()
  {
    //Called by game manager when run is loaded and fades from black is complete.
    if (advanceToCheckpoint == true)
    {
      if (currentQuest != null)
      {
        currentQuest.AutoComplete();
      }

      // Each pass starts the next step without delay and auto-completes it; AutoComplete leads to
      // CompleteCurrentQuest, which clears currentQuest before the next ActivateNextQuest. The
      // quest carrying the needed checkpoint is itself auto-completed before the loop stops.
      while (neededCheckpoint != storedCheckpoint)
      {
        ActivateNextQuest(true);
        currentQuest.AutoComplete();
      }

      // Checkpoint mode is cleared before the normal activation, so the HUD shows the new quest
      // and later completions advance on their own again.
      ExitCheckpointMode();
      ActivateNextQuest();
      
      return;
    }

    ActivateNextQuest();
  }

  public string GetStoredCheckpoint()
  {
    return storedCheckpoint;
  }

  public void EnterCheckpointMode(PlayerSpawn checkpoint)
  {
    advanceToCheckpoint = true;
    neededCheckpoint = checkpoint.spawnID;

    //Warp player now.
    RM.fpsController.TeleportPlayer(checkpoint.GetPosition(), checkpoint.GetOrientation());
  }

  public void ExitCheckpointMode()
  {
    advanceToCheckpoint = false;
    neededCheckpoint = string.Empty;
  }

  public void CompleteCurrentQuest(GameObject sender)
  {
    // Read before the index moves, so the flag of the step that just finished decides whether the
    // next one starts.
    bool advanceUponCompletion = questList[currentQuestIndex].advanceUponCompletion;

    currentQuestIndex++;

    if (possibleQuests.Count > 0)
    {
      for (int i = 0; i < possibleQuests.Count; i++)
      {
        // The quest whose object sent the call becomes current and leaves the pool; every other
        // quest of the step is told an alternative won, and those stay in availableQuests.
        if (possibleQuests[i].gameObject == sender)
        {
          currentQuest = possibleQuests[i];
          availableQuests[currentQuest.questType].Remove(currentQuest); //Remove this quest from the pool of ones to use next time.
        }
        else
        {
          possibleQuests[i].OnAlternativeQuestComplete();
        }
      }

      possibleQuests.Clear();
    }

    currentQuest.CompleteQuest();
    currentQuest = null;

    RM.tattletail.GetNeeds().OnQuestComplete();

    if (advanceToCheckpoint == false)
      RM.hud.ClearQuest();

    // Past the last step there is no entry to activate, so nothing more starts.
    if (currentQuestIndex >= questList.Count)
      return;

    // During checkpoint replay StartQuesting activates the steps itself, so there is no automatic
    // advance here.
    if (advanceUponCompletion == true && advanceToCheckpoint == false)
    {
      ActivateNextQuest();
    }
  }

  public void ActivateNextQuest(bool fromAutoComplete = false)
  {
    if (currentQuest != null)
    {
      Debug.LogError("Attempting to start a quest while we're already running one.");
      return;
    }

    QuestType nextQuestType = questList[currentQuestIndex].questType;

    // A single-quest step draws a random quest and removes it from the pool, so a later step of
    // the same type gets a different one.
    if (questList[currentQuestIndex].activateAllQuestsOfType == false)
    {
      List<QuestBase> reorderedQuests = availableQuests[nextQuestType];
      MathUtil.ShuffleList(ref reorderedQuests);
      availableQuests[nextQuestType] = reorderedQuests; //Not sure if the above actually affects the original list, so set the list we're revolving over to the reordered list just in case.
      
      currentQuest = availableQuests[nextQuestType][0];
      availableQuests[nextQuestType].RemoveAt(0);
    }
    else
    {
      // On an activate-all step the first quest of the type stands as current until
      // CompleteCurrentQuest swaps in the one that finished.
      possibleQuests.AddRange(availableQuests[nextQuestType]);
      
      currentQuest = possibleQuests[0];
    }

    // The delay is skipped during checkpoint replay.
    if (questList[currentQuestIndex].activationDelay > 0 && fromAutoComplete == false)
    {
      StartCoroutine(WaitForQuestDelay());
    }
    else
    {
      StartQuestForReal(fromAutoComplete);
    }
  }

  IEnumerator WaitForQuestDelay()
  {
    yield return new WaitForSeconds(questList[currentQuestIndex].activationDelay);
    // Called without arguments, so a delayed start always passes fromAutoComplete as false.
    StartQuestForReal();
  }

  void StartQuestForReal(bool fromAutoComplete = false)
  {
    if (possibleQuests.Count > 0)
    {
      for (int i = 0; i < possibleQuests.Count; i++)
      {
        possibleQuests[i].StartQuest(fromAutoComplete);
      }
    }
    else
    {
      currentQuest.StartQuest(fromAutoComplete);
    }

    RM.tattletail.GetNeeds().OnQuestStarted();

    // When several quests start together, only the current one's text goes to the HUD.
    if (currentQuest.updateHUD == true && advanceToCheckpoint == false)
      RM.hud.SetNewQuest(currentQuest.GetDisplayString());

    if (currentQuest.checkpoint != null)
      storedCheckpoint = currentQuest.checkpoint.spawnID;
  }
}
