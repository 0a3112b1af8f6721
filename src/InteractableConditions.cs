using UnityEngine;

/// <summary>
/// What the player must be carrying for an interactable or a trigger to work.
/// </summary>
[System.Serializable]
public class InteractableConditions
{
    public bool requireTattletail;

    public bool CheckConditions()
    {
        if (requireTattletail && (RM.tattletail == null || !RM.tattletail.GetIsCarrying()))
            return false;

        return true;
    }
}
