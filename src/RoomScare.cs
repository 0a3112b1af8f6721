/*
 * Reacts to knocks on a room door. With the lights on, repeated knocks can sometimes draw a yawn.
 * With the lights off, the door hides and opens, the flashlight dies and its charge freezes, and a
 * jumpscare death is requested. The parents-room achievement is unlocked afterwards.
 */
using System.Collections;
using UnityEngine;

public class RoomScare : MonoBehaviour
{
    public GameObject mamaObj;
    private int numberOfKnocks;
    private int knocksBeforeAnswerChance = 2;
    private float answerChance = 0.1f;
    private string answerSound = "mom_yawn";

    public void OnKnock() {
        if (RM.lightsController.AreLightsOn()) {
            numberOfKnocks++;

            // The yawn needs at least two counted knocks and then a 10% roll per knock. The
            // counter resets only when the yawn plays, and no second yawn starts while one is
            // still playing.
            if (!AudioController.IsPlaying(answerSound) && numberOfKnocks >= knocksBeforeAnswerChance && Random.value < answerChance) {
                numberOfKnocks = 0;
                AudioController.Play(answerSound, transform, 1f, Random.Range(0.2f, 0.6f));
            }            

            return;
        } else {
            mamaObj.SetActive(true);
            GetComponent<Interactable>().currentState = Interactable.State.Hidden;
            GetComponent<HouseDoor>().SetDoor(true);
            RM.flashlight.KillLight(true);
            // Charge stays frozen until the last step of ScareRoutine unfreezes it.
            RM.flashlight.FreezeCharge();
            StartCoroutine(ScareRoutine());
        }
    }

    IEnumerator ScareRoutine() {
        AudioController.Play("door_open", RM.fpsController.transform, 1f, 0.2f);
        yield return new WaitForSeconds(0.5f);
        mamaObj.SetActive(false);
        RM.mamaManager.RequestJumpscareDeath(false);
        yield return new WaitForSeconds(2);
        // This runs two seconds after the death request.
        Achievements.UnlockAchievement(Achievements.parentsRoom);
        RM.flashlight.UnfreezeCharge();
    }
}
