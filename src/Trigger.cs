/*
 * Defines serializable trigger actions and the Trigger component that runs them. Each action type
 * overrides RunAction. The fromAutoComplete flag lets sound, hint and tattletail actions skip
 * their playback, while toggles, house data and action lists still apply. Awake gathers the
 * inspector lists into one action list. Trigger runs that list when the player's collider enters
 * its box trigger or when ManualTrigger is called, then invokes onTriggerEvent. An object that
 * also carries an Interactable, or a QuestBase without a QuestTrigger, never fires on contact.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Events;

[System.Serializable]
public class TriggerActionBase
{
    public virtual void RunAction(bool fromAutoComplete = false)
    {
        // Logs an error when an action type reaches this base method without its own override.
        Debug.LogError("Override expected!");
    }
}

[System.Serializable]
public class TriggerActionPlaySound : TriggerActionBase
{
    public bool locationBased;
    [HideInInspector]
    public Vector3 soundOrigin;
    public string soundName;
    public bool isMusic;
    public bool stopMusic;

    public override void RunAction(bool fromAutoComplete = false)
    {
        // Music is stopped before the auto-complete check, so stopMusic still takes effect on
        // auto-complete.
        if (stopMusic)
            AudioController.StopMusic();

        if (fromAutoComplete)
            return;

        // An empty name plays nothing. Otherwise isMusic takes priority, and locationBased chooses
        // between following the player's transform and playing at the fixed soundOrigin.
        if (soundName == string.Empty)
            return;

        if (isMusic)
            AudioController.PlayMusic(soundName, 1f, 0f, 0f);
        else if (!locationBased)
            AudioController.Play(soundName, RM.fpsController.transform);
        else
            AudioController.Play(soundName, soundOrigin, null);
    }
}

[System.Serializable]
public class TriggerActionHint : TriggerActionBase
{
    public string hintText;

    public override void RunAction(bool fromAutoComplete = false)
    {
        if (fromAutoComplete)
            return;

        RM.hud.SetNewHint(hintText, 6f);
    }
}

[System.Serializable]
public class TriggerActionToggleObject : TriggerActionBase
{
    public GameObject objectToToggle;
    public bool enabled;
    public bool toggleInteractibleState;
    public Interactable.State newInteractableState;

    public override void RunAction(bool fromAutoComplete = false)
    {
        // Runs on auto-complete too. When toggleInteractibleState is set, objectToToggle must
        // carry an Interactable.
        objectToToggle.SetActive(enabled);

        if (toggleInteractibleState)
        {
            objectToToggle.GetComponent<Interactable>().currentState = newInteractableState;
        }
    }
}

[System.Serializable]
public class TriggerActionAction : TriggerActionBase
{
    public InteractableActions actions;

    public override void RunAction(bool fromAutoComplete = false)
    {
        actions.PlayActions(null, fromAutoComplete);
    }
}

[System.Serializable]
public class TriggerActionHouseData : TriggerActionBase
{
    public LightData[] lights;
    public DoorData[] doors;

    public override void RunAction(bool fromAutoComplete = false)
    {
        // The HouseManager is looked up by type on every run, and all lights are set before any
        // door.
        HouseManager manager = GameObject.FindObjectOfType<HouseManager>();

        for(int i = 0; i < lights.Length; i++)
        {
            manager.SetLight(lights[i].lightType, lights[i].on);
        }

        for (int i = 0; i < doors.Length; i++)
        {
            manager.SetDoor(doors[i].doorType, doors[i].open);
        }
    }
}

[System.Serializable]
public class TriggerActionTattletail : TriggerActionBase
{
    public string soundName;

    [Header("Scene")]
    public TattletailAnimator playOnSceneTattletail;
    public TattletailAnimator.Macro macro = TattletailAnimator.Macro.Talk;
    public bool mustPlay = true;

    public override void RunAction(bool fromAutoComplete = false)
    {
        if (fromAutoComplete)
            return;

        // With a scene animator, the sound plays on that animator's transform and the macro runs
        // there. Without one, the request goes to RM.tattletail along with mustPlay.
        if(playOnSceneTattletail)
        {
            if (soundName != string.Empty)
                AudioController.Play(soundName, playOnSceneTattletail.transform);

            playOnSceneTattletail.PlayMacro(macro, null);
        }
        else
        {
            RM.tattletail.RequestTalk(soundName, true, macro, null, mustPlay);
        }
    }
}

public class Trigger : MonoBehaviour
{
    #region Inspector

    public List<TriggerActionToggleObject> toggleActions = new List<TriggerActionToggleObject>();
    public List<TriggerActionPlaySound> soundActions = new List<TriggerActionPlaySound>();
    public List<TriggerActionAction> actionActions = new List<TriggerActionAction>();
    public List<TriggerActionHouseData> houseActions = new List<TriggerActionHouseData>();
    public List<TriggerActionTattletail> tattletailActions = new List<TriggerActionTattletail>();

    public bool destroyOnTrigger;
    public bool startDeactivated;
    public InteractableConditions conditions;

    public TriggerActionHint hintAction;

    public UnityEvent onTriggerEvent;

    #endregion

    /// <summary>
    /// Filled once in Awake; later changes to the inspector lists never reach it.
    /// </summary>
    List<TriggerActionBase> allActions = new List<TriggerActionBase>();
    bool _isInteractable;

    void Awake()
    {
        Interactable interactable = GetComponent<Interactable>();
        // _isInteractable decides whether contact can fire this trigger; the collider setup below
        // applies only when it is false.
        _isInteractable = interactable != null;

        if (!_isInteractable)
        {
            QuestBase questBase = GetComponent<QuestBase>();
            _isInteractable = questBase != null;

            if (_isInteractable)
            {
                QuestTrigger questTrigger = GetComponent<QuestTrigger>();

                if (questTrigger != null)
                {// becomes auto-trigger
                    _isInteractable = false;
                }
            }
        }

        if (!_isInteractable)
        {
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            if (boxCollider == null)
            {
                Debug.LogError("Trigger " + this.gameObject + " has no box collider!");
                // Without a BoxCollider, Awake stops here. The action list stays empty, so
                // ManualTrigger would only invoke onTriggerEvent, and startDeactivated is not
                // applied.
                return;
            }

            boxCollider.isTrigger = true;

            gameObject.layer = LayerMask.NameToLayer("Trigger");
            Renderer render = GetComponent<Renderer>();

            if (render != null)
            {
                render.enabled = false;
            }
        }

        // This order is the run order: toggles, sounds, action lists, house data, tattletail
        // actions, then the hint.
        for (int i = 0; i < toggleActions.Count; i++)
        {
            allActions.Add(toggleActions[i]);
        }
        for (int i = 0; i < soundActions.Count; i++)
        {
            allActions.Add(soundActions[i]);
        }
        for (int i = 0; i < actionActions.Count; i++)
        {
            allActions.Add(actionActions[i]);
        }
        for (int i = 0; i < houseActions.Count; i++)
        {
            allActions.Add(houseActions[i]);
        }
        for (int i = 0; i < tattletailActions.Count; i++)
        {
            allActions.Add(tattletailActions[i]);
        }

        if(hintAction != null && hintAction.hintText != string.Empty)
        {
            allActions.Add(hintAction);
        }

        // Only contact triggers start inactive, and an inactive object gets no OnTriggerEnter
        // until something reactivates it.
        if(!_isInteractable && startDeactivated)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs every action and the event without checking conditions, and never destroys the object,
    /// unlike the contact path.
    /// </summary>
    public void ManualTrigger(bool fromAutoComplete = false)
    {
        for (int i = 0; i < allActions.Count; i++)
        {
            allActions[i].RunAction(fromAutoComplete);
        }

        onTriggerEvent.Invoke();
    }

    void OnTriggerEnter(Collider other)
    {
        if (_isInteractable)
            return;

        if (!CanRun())
            return;

        if (RM.fpsController == null)
            return;

        // The entering collider's root is compared, so a collider on any child of the player
        // counts.
        if (other.transform.root.gameObject != RM.fpsController.gameObject)
            return;

        for (int i = 0; i < allActions.Count; i++)
        {
            allActions[i].RunAction();
        }

        onTriggerEvent.Invoke();

        if (destroyOnTrigger)
            Destroy(this.gameObject);
    }

    /// <summary>
    /// Fails while RM.tattletail is null as well as when the conditions fail, so no contact trigger
    /// fires without it.
    /// </summary>
    bool CanRun()
    {
        if (RM.tattletail == null)
            return false;

        if (!conditions.CheckConditions())
            return false;

        return true;
    }

    public bool GetIsInteractable()
    {
        return _isInteractable;
    }
}
