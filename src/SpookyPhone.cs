/*
 * Runs a phone that rings and can be answered, with two countdowns ticked in Update. A ring stops
 * by itself after 30 seconds. An answered call plays a voice line, and when its timer runs out the
 * standard line is stopped and a glitch sound plays. RequestRing starts the ring and enables the
 * interactable. OnAnswerPhone ends the ring, plays a line that depends on the level and saves the
 * answer. Once the answer is saved, later ring requests are ignored.
 */
using UnityEngine;
using System.Collections;

public class SpookyPhone : MonoBehaviour
{
    private bool isRinging;
    private float currentAnswerTimer;
    private float currentRingTimer;

    private string phoneSound = "phone_ring_loop";
    private string standardAnswerSound = AudioID.mama_idle;
    private string specialAnswerSound = "phone_ending";

    private float answerTimer = 10f;
    private float ringLoopTimer = 30f;

    private string hintText = "Don't Answer The Phone";
    private float hintDelay = 1.5f;

    private void Update() {
        if (currentAnswerTimer > 0) {
            currentAnswerTimer = currentAnswerTimer - Time.deltaTime;
            // The timer goes to zero or below after this fires and is not decremented again, so
            // this block runs once per answer.
            if(currentAnswerTimer <= 0) {
                // Do stuff when the phone call is done
                AudioController.Stop(standardAnswerSound);
                AudioController.Play("vhs_glitch", transform);
            }
        }

        // CancelRing zeroes this timer, so an answered ring cannot time out a second time.
        if(isRinging && currentRingTimer > 0) {
            currentRingTimer = currentRingTimer - Time.deltaTime;
            if(currentRingTimer <= 0) {
                CancelRing();
            }
        }
    }

    public void RequestRing() {
        if (isRinging || GD.HasAnsweredPhone()) {
            return;
        }

        // The hint is only shown on the first level. Hint checks isRinging after its 1.5 second
        // delay, so answering sooner stops the hint from showing.
        if(GD.currentLevel == LevelEnum._1_ANightToRemember) {
            StartCoroutine(Hint());
        }

        isRinging = true;
        currentRingTimer = ringLoopTimer;
        AudioController.Play(phoneSound, transform);
        GetComponent<Interactable>().currentState = Interactable.State.Enabled;
    }

    public void OnAnswerPhone() {
        if (!isRinging) {
            return;
        }

        CancelRing();

        // Only level 7 plays the special line and unlocks the phone achievement.
        if (GD.currentLevel == LevelEnum._7_ThereSheIs) {
            AudioController.Play(specialAnswerSound, transform, 10f, 0.3f);
            Achievements.UnlockAchievement(Achievements.phone);
        } else {
            AudioController.Play(standardAnswerSound, transform, 10f, 0.3f);
        }

        // Starting this countdown lets Update stop the standard line and play the glitch after 10
        // seconds.
        currentAnswerTimer = answerTimer;
        GD.SetAndSavePhoneAnswer(true);
    }

    private void CancelRing() {
        isRinging = false;
        currentRingTimer = 0f;
        GetComponent<Interactable>().currentState = Interactable.State.Hidden;
        if (AudioController.IsPlaying(phoneSound)) {
            AudioController.Stop(phoneSound);
        }
    }

    IEnumerator Hint() {
        yield return new WaitForSeconds(hintDelay);
        if (isRinging) {
            RM.hud.SetNewHint(hintText, 6);
        }
    }
}
