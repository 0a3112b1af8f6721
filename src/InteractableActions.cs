using UnityEngine;

/// <summary>
/// What an interactable or a trigger does when it runs, in the listed order.
/// </summary>
[System.Serializable]
public class InteractableActions
{
    public enum Actions
    {
        CompleteQuest,
        PickUpTattletail,
        PickUpFlashlight,
        FeedTattletail,
        GroomTattletail,
        ChargeTattletail,
        CompleteLevel
    }

    public Actions[] interactActions;

    /// <summary>
    /// fromAutoComplete marks a run from checkpoint restoring: quests are completed by the quest
    /// order then, the level does not end and the pet stays silent.
    /// </summary>
    public void PlayActions(Interactable sender, bool fromAutoComplete = false)
    {
        for (int i = 0; i < interactActions.Length; i++)
        {
            switch (interactActions[i])
            {
                case Actions.CompleteQuest:
                    if (!fromAutoComplete)
                        RM.questOrder.CompleteCurrentQuest(sender != null ? sender.gameObject : null);
                    break;
                case Actions.PickUpTattletail:
                    RM.tattletail.SetTattletail(true, fromAutoComplete);
                    break;
                case Actions.PickUpFlashlight:
                    RM.flashlight.SetFlashlight(true);
                    break;
                case Actions.FeedTattletail:
                    RM.tattletail.RequestAnimation(TattletailAnimator.Macro.Eat);
                    RM.tattletail.GetNeeds().Feed(!fromAutoComplete);
                    break;
                case Actions.GroomTattletail:
                    RM.tattletail.GetNeeds().Groom(!fromAutoComplete);
                    break;
                case Actions.ChargeTattletail:
                    RM.tattletail.GetNeeds().Charge(!fromAutoComplete);
                    break;
                case Actions.CompleteLevel:
                    if (!fromAutoComplete)
                        GameManager.CompleteLevel();
                    break;
            }
        }
    }
}
