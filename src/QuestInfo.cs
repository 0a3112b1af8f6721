using UnityEngine;

[System.Serializable]
public struct QuestInfo
{
    /// <summary>
    /// Quest type this entry is for; the default value of the field is MESS.
    /// </summary>
    public QuestType questType;                         //The type of quest
    public bool advanceUponCompletion;                  //If the quest is the selected quest - if it should advance to the next quest when this one is completed
    /// <summary>
    /// Delay before activation; the time unit depends on the code that reads it.
    /// </summary>
    public float activationDelay;
    public bool activateAllQuestsOfType;                // If this parameter is true all quests of the same type are activated at the same time
}
