/*
 * OnCheckpoint replays a checkpoint's effects. Objects named in runInteractableAndKeepActive are
 * looked up and forced through completion but left active. Listed interactables are completed and
 * then deactivated. Listed triggers are fired in auto-complete mode and then deactivated. Plain
 * objects are simply deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Events;

public class CheckpointObjectDeactivate : MonoBehaviour {

    public List<GameObject> objs = new List<GameObject>();
    public List<GameObject> interactableObjects = new List<GameObject>();
    public List<GameObject> triggerObjects = new List<GameObject>();
    public List<string> runInteractableAndKeepActive = new List<string>();

    public void OnCheckpoint()
    {
        // GameObject.Find returns only active objects, so a named object that is inactive or
        // absent is skipped.
        for(int i = 0; i < runInteractableAndKeepActive.Count; i++)
        {
            GameObject namedObject = GameObject.Find(runInteractableAndKeepActive[i]);
            if (namedObject == null)
                continue;

            Interactable interactable = namedObject.GetComponent<Interactable>();

            if (interactable != null)
            {
                interactable.StartBehavior();

                interactable.ConditionUpdate();
                interactable.OnInteractComplete(true);
                interactable.ConditionUpdate();
            }
        }

        for (int i = 0; i < interactableObjects.Count; i++)
        {
            Interactable interactable = interactableObjects[i].GetComponent<Interactable>();

            if(interactable != null)
            {
                interactable.StartBehavior();

                interactable.ConditionUpdate();
                interactable.OnInteractComplete(true);
                interactable.ConditionUpdate();
            }

            // Deactivated even when it has no Interactable.
            interactableObjects[i].SetActive(false);
        }

        for (int i = 0; i < triggerObjects.Count; i++)
        {
            Trigger trigger = triggerObjects[i].GetComponent<Trigger>();

            // ManualTrigger(true) runs every action with fromAutoComplete set. Sound, hint and
            // tattletail playback returns early, though stopMusic still applies. Toggles, house
            // data and action lists run in full.
            if (trigger != null)
                trigger.ManualTrigger(true);

            triggerObjects[i].SetActive(false);
        }

        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].SetActive(false);
        }

        for (int i = 0; i < interactableObjects.Count; i++)
        {
            interactableObjects[i].SetActive(false);
        }

        for (int i = 0; i < triggerObjects.Count; i++)
        {
            triggerObjects[i].SetActive(false);
        }
    }
}
