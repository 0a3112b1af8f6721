/*
 * Plays a loud knock sound at the door's position until the knock counter runs out, with a random
 * 2 to 3.5 second pause between knocks.
 */
using System.Collections;
using UnityEngine;

public class FrontDoorScare : MonoBehaviour
{
    private string knockName = "loudknock";
    private int numKnocks = 22;

    /// <summary>
    /// Each call starts a new coroutine, but all of them use up the one shared counter.
    /// </summary>
    public void Trigger() {
        StartCoroutine(KnockRoutine());
    }

    IEnumerator KnockRoutine() {
        while (numKnocks > 0) {
            AudioController.Play(knockName, transform, 10);
            numKnocks--;
            yield return new WaitForSeconds(Random.Range(2f, 3.5f));
        }
    }
}
