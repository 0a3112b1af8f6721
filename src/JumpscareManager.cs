/*
 * Plays one jumpscare at a time. On start it registers a console command, adds a disabled
 * AudioListener, hides the holder and registers itself with RM. A request starts a coroutine that
 * disables input and the main camera's listener, shows the holder and plays the sound and
 * animation for the clip's length, then restores everything.
 */
using System;
using System.Collections;
using UnityEngine;

public class JumpscareManager : MonoBehaviour
{
    public Animator animator;
    public AnimationClip scareClip;
    public AudioSource source;
    public GameObject holder;
    private AudioListener _audioListener;

    private Coroutine jumpScare;

    private void Start()
    {
        GameConsole.AddCallback("jumpscare", TestJumpscare, "Play Test Jumpscare");
        _audioListener = gameObject.AddComponent<AudioListener>();
        _audioListener.enabled = false;
        holder.SetActive(false);
        RM.jumpscare = this;
    }

    public void TestJumpscare()
    {
        GameConsole.CloseConsole();
        DoJumpscare(null);
    }

    public void DoJumpscare(Action onComplete)
    {
        // A request made while a scare is playing is ignored, and its onComplete is never called.
        if (jumpScare != null)
        {
            Debug.LogWarning("Already playing jumpscare!");
            return;
        }
        jumpScare = StartCoroutine(JumpscareRoutine("jumpscareMama", onComplete));
    }

    IEnumerator JumpscareRoutine(string animationName, Action onComplete)
    {
        if (RM.fpsController){
            // This swaps the main camera's AudioListener for this object's own, so only one
            // listener is active during the scare.
            Camera.main.GetComponent<AudioListener>().enabled = false;
            RM.fpsController.SetPlayerActive(false);
        }
        GS.acceptInput = false;
        GS.activePlayer = false;
        _audioListener.enabled = true;
        holder.SetActive(true);
        source.Play();
        animator.Play(animationName);
        yield return new WaitForSeconds(scareClip.length);
        // The callback runs before the holder is hidden and input is restored, so it still sees
        // the scare on screen.
        onComplete?.Invoke();
        holder.SetActive(false);
        jumpScare = null;
        _audioListener.enabled = false;
        GS.acceptInput = true;
        GS.activePlayer = true;
        if (RM.fpsController){
            RM.fpsController.SetPlayerActive(true);
            Camera.main.GetComponent<AudioListener>().enabled = true;
        }
    }

    void OnDestroy()
    {
        GameConsole.RemoveCallback("jumpscare");
    }
}
