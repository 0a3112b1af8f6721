/*
 * Invisible trigger volume. When the player enters it during the final quest, it asks the phone to
 * ring and then destroys itself, so it fires only once.
 */
using UnityEngine;

public class SpookyPhoneTrigger : MonoBehaviour
{
    public SpookyPhone phoneRef;

    private void Awake() {
        GetComponent<Renderer>().enabled = false;
    }

    private void OnTriggerEnter(Collider other) {
        if (RM.fpsController == null) {
            return;
        }
        // Comparing root objects lets any child collider of the player rig count as the player.
        if(other.transform.root.gameObject != RM.fpsController.gameObject) {
            return;
        }

        if(RM.questOrder.IsFinalQuestActive()) {
            phoneRef.RequestRing();
            Destroy(this.gameObject);
        }
    }
}
