using UnityEngine;

/// <summary>
/// Something the player can use under the crosshair: a press, or a hold for holdTime seconds,
/// completes it and runs its actions. Its conditions decide whether it is enabled or disabled;
/// hidden ones show nothing.
/// </summary>
public class Interactable : MonoBehaviour
{
    public enum State
    {
        Enabled,
        Disabled,
        Hidden
    }

    public State currentState = State.Enabled;
    public string actionText;
    [Header("Quest")]
    public string quest;
    public string task;
    /// <summary>
    /// Zero completes on a press.
    /// </summary>
    public float holdTime;
    public InteractableActions actions;
    public InteractableConditions conditions;
    public GameObject setObjectActiveOnInteract;
    /// <summary>
    /// Index into GD.eggs; 0 collects no egg.
    /// </summary>
    [HideInInspector]
    public int eggToCollect;

    bool isHeld;
    float holdTimer;
    bool behaviorStarted;
    Trigger trigger;

    void Start()
    {
        StartBehavior();
    }

    /// <summary>
    /// Set-up that must also run when the interactable is completed before its Start.
    /// </summary>
    public void StartBehavior()
    {
        if (behaviorStarted)
            return;
        behaviorStarted = true;
        trigger = GetComponent<Trigger>();
    }

    void Update()
    {
        ConditionUpdate();

        // A hold ends when the button is let go.
        if (isHeld && !Input.GetButton("Interact"))
            InitializeTask();
    }

    /// <summary>
    /// Starts the task afresh, with no hold in progress.
    /// </summary>
    public void InitializeTask()
    {
        isHeld = false;
        holdTimer = 0f;
    }

    /// <summary>
    /// Hidden stays hidden; otherwise the conditions choose Enabled or Disabled.
    /// </summary>
    public void ConditionUpdate()
    {
        if (currentState == State.Hidden)
            return;

        currentState = conditions.CheckConditions() ? State.Enabled : State.Disabled;
    }

    public bool GetIsHeld()
    {
        return isHeld;
    }

    public float GetHoldProgress()
    {
        return holdTime > 0f ? Mathf.Clamp01(holdTimer / holdTime) : 0f;
    }

    public void OnInteract()
    {
        if (holdTime > 0f)
        {
            isHeld = true;
            holdTimer = 0f;
            return;
        }

        OnInteractComplete(false);
    }

    public void OnHold()
    {
        holdTimer += Time.deltaTime;
        if (holdTimer >= holdTime)
        {
            InitializeTask();
            OnInteractComplete(false);
        }
    }

    public void OnHover()
    {
    }

    public void OnInteractDisabled()
    {
        AudioController.Play("interact_disabled", transform);
    }

    /// <summary>
    /// Runs the actions, shows setObjectActiveOnInteract, collects the egg and fires the Trigger on
    /// this object.
    /// </summary>
    public void OnInteractComplete(bool fromAutoComplete)
    {
        StartBehavior();

        actions.PlayActions(this, fromAutoComplete);

        if (setObjectActiveOnInteract != null)
            setObjectActiveOnInteract.SetActive(true);

        if (eggToCollect > 0)
        {
            GD.CollectEgg(eggToCollect);
            Destroy(gameObject);
        }

        if (trigger != null && trigger.GetIsInteractable())
            trigger.ManualTrigger(fromAutoComplete);
    }
}
