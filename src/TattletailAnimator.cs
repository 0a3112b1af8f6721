/*
 * Drives a creature's face by running Unity coroutines on four channels: a mouth blend shape on
 * flesh, the two eyelids, the two ears and the two eyes. PlayMacro is the entry point and runs one
 * MacroRoutine at a time. MacroRoutine starts channel motions through OpenMouth, Blink, MoveEars
 * and MoveEyes and paces them with waits. Each channel keeps its own coroutine handle, and
 * starting a channel stops its previous run, so the newest request wins; lids, ears and eyes ramp
 * from their current pose. Every channel motion ramps toward a target, holds, then ramps back to a
 * resting value, playing the servo sound at the start of each ramp.
 */
using UnityEngine;
using System.Collections;

public class TattletailAnimator : MonoBehaviour
{
    public SkinnedMeshRenderer flesh;

    public Transform earRight;
    public Transform earLeft;

    public Transform eyeLeft;
    public Transform eyeRight;
    public Transform eyelidRight;
    public Transform eyelidLeft;

    /// <summary>
    /// Callback of the running macro. PlayMacro fires it when it interrupts that macro, and
    /// MacroRoutine clears it before firing it at normal completion, so it runs once.
    /// </summary>
    private MacroFinishedCallback currentCallback;
    /// <summary>
    /// Handle used by PlayMacro to stop the running MacroRoutine; it is not reset when the routine
    /// finishes.
    /// </summary>
    private Coroutine macroRoutine;

    public AnimationCurve mouthOpenCurve;
    /// <summary>
    /// Each channel has one handle like this; its start method stops the old coroutine before
    /// storing the new one.
    /// </summary>
    private Coroutine openMouthCoroutine;

    public AnimationCurve eyelidCurve;
    private Coroutine blinkCoroutine;

    public float restingEarRotation = 0;
    private Coroutine earCoroutine;

    private Coroutine eyeRoutine;

    public delegate void MacroFinishedCallback();

    public enum Macro
    {
        Blink,
        AdjustEars,
        Eat,
        LookAround,
        LookAroundScared,
        LookAroundSuspicious,
        Talk,
        TalkScared,
        TalkDemon,
        Scream
    }

    #region Macro Actions

    /// <summary>
    /// An object inactive in the hierarchy cannot start coroutines, so the callback is invoked at
    /// once and nothing animates. Otherwise a running macro is stopped and its pending callback
    /// fired before the new macro starts. Stopping a macro leaves the channel coroutines it already
    /// started running until they finish or the new macro replaces them.
    /// </summary>
    public void PlayMacro(Macro newMacro, MacroFinishedCallback callback = null)
    {
        if (!gameObject.activeInHierarchy)
        {
            if (callback != null)
                callback();
            return;
        }

        if (macroRoutine != null)
        {
            //Stop the old routine:
            StopCoroutine(macroRoutine);
            if (currentCallback != null)
            {
                // Copied and cleared before invoking, so a PlayMacro issued from inside the
                // callback finds nothing pending and cannot fire it again.
                MacroFinishedCallback interruptedCallback = currentCallback;
                currentCallback = null;
                interruptedCallback();
            }
        }

        // StartCoroutine runs MacroRoutine up to its first yield at once, so for Blink and
        // AdjustEars, which never wait, the callback fires before this call returns.
        macroRoutine = StartCoroutine(MacroRoutine(newMacro, callback));
    }

    //Variables that control speed, etc only for the macros:
    public Vector2 mouthMoveTime = new Vector2(0.2f, 0.5f);
    /// <summary>
    /// These Vector2 values are handed to Utils.RandomFromRange: mouthMoveTime, eyeCloseTime,
    /// earMoveTime and eyeMoveTime feed ramp lengths, mouthOpenTime, defaultStayBlinkedRange and
    /// defaultEarStayMovedRange feed hold times, and the Variance ones feed per-side angle offsets.
    /// </summary>
    public Vector2 mouthOpenTime = new Vector2(0.1f, 0.3f);
    public float restingEyelidRotation = -45;

    public float defaultEyeClosedRotation = 30;
    public Vector2 defaultStayBlinkedRange = new Vector2(0.05f, 0.15f);
    public Vector2 eyelidVariance = new Vector2(-5, 5);
    public Vector2 eyeCloseTime = new Vector2(0.1f, 0.2f);

    public float defaultEarMovedRotation = 15;
    public Vector2 defaultEarStayMovedRange = new Vector2(0.1f, 0.2f);
    public Vector2 earVariance = new Vector2(-5, 5);
    public Vector2 earMoveTime = new Vector2(0.1f, 0.2f);

    /// <summary>
    /// Target of every eye ramp-down, whatever pose the eyes started from.
    /// </summary>
    public Quaternion restingEyeRotation = Quaternion.identity;
    public Vector2 defaultEyeStayMovedRange = new Vector2(0.1f, 0.2f);
    public Vector2 eyeVariance = new Vector2(-5, 5);
    public Vector2 eyeMoveTime = new Vector2(0.1f, 0.2f);

    /// <summary>
    /// The callback fires once the macro's own waits are over, which can be before the channel
    /// motions it started have settled; for example, Eat's last ear flick is still running.
    /// </summary>
    private IEnumerator MacroRoutine(Macro newMacro, MacroFinishedCallback callback = null)
    {
        currentCallback = callback;

        if (newMacro == Macro.Blink)
        {
            Blink(defaultEyeClosedRotation, Utils.RandomFromRange(defaultStayBlinkedRange));
        }
        else if (newMacro == Macro.AdjustEars)
        {
            MoveEars(defaultEarMovedRotation, Utils.RandomFromRange(defaultEarStayMovedRange));
        }
        else if (newMacro == Macro.Eat)
        {
            // Eat holds the ears, lids and eyes for spans scaled from 2.55 s (2.55, 2.1675 and
            // 3.06 s) while the mouth chomps 15 times, 2.55 / 15 = 0.17 s apart.
            float eatTime = 2.55f;
            MoveEars(defaultEarMovedRotation * 1.5f, eatTime);
            Blink(defaultEyeClosedRotation, eatTime * 0.85f);
            MoveEyes(new Vector2(-60, 0), eatTime * 1.2f);

            int chomps = 15;
            float timeBetweenChomps = eatTime / chomps;
            while (chomps > 0)
            {
                // Each chomp restarts the mouth coroutine; halving the default mouthOpenTime gives
                // a hold range of (0.05, 0.15).
                OpenMouth(Utils.RandomFromRange(mouthOpenTime * 0.5f));
                yield return new WaitForSeconds(timeBetweenChomps);
                chomps--;
            }
            // The second flick starts 0.2 * 1.2 = 0.24 s after the first and replaces its
            // coroutine.
            float earTime = 0.2f;
            MoveEars(defaultEarMovedRotation * 1.5f, earTime);
            yield return new WaitForSeconds(earTime * 1.2f);
            MoveEars(defaultEarMovedRotation * 1.5f, earTime);
        }
        else if (newMacro == Macro.LookAround || newMacro == Macro.LookAroundScared || newMacro == Macro.LookAroundSuspicious)
        {
            float lookTime = 2.5f;

            float startDir = 1;

            MoveEars(defaultEarMovedRotation, lookTime);
            OpenMouth(lookTime);
            // Scared variants hold the lids at -79 for the full 2.5 s, suspicious at 0, and plain
            // LookAround leaves them alone.
            if (newMacro == Macro.LookAroundScared)
            {
                Blink(-79, lookTime);
            }
            startDir = -1;
            if (newMacro == Macro.LookAroundSuspicious)
            {
                Blink(0, lookTime);
            }

            // With startDir -1, four looks 0.625 s apart aim the eyes' y angle at +55, -55, +55,
            // -55 as looks counts 4, 3, 2, 1; each MoveEyes replaces the previous eye motion.
            int looks = 4;
            float timeBetweenLooks = lookTime / looks;
            while (looks > 0)
            {
                MoveEyes(new Vector2(0, startDir * 55 * (looks % 2 == 0 ? -1 : 1)), timeBetweenLooks);
                yield return new WaitForSeconds(timeBetweenLooks);
                looks--;
            }
        }
        else if (newMacro == Macro.Talk || newMacro == Macro.TalkScared || newMacro == Macro.TalkDemon)
        {
            // Five mouth openings with a 3.0 / 5 = 0.6 s base gap; each actual wait falls between
            // 0.3 and 0.9 s.
            float talkTime = 3.0f;
            MoveEars(defaultEarMovedRotation * 0.5f, talkTime);

            if (newMacro == Macro.TalkScared || newMacro == Macro.TalkDemon)
            {
                Blink(-79, talkTime);
                // TalkDemon also turns the eyes to x -120 for the talk span.
                if (newMacro == Macro.TalkDemon)
                {
                    MoveEyes(new Vector2(-120, 0), talkTime);
                }
            }

            int chomps = 5;
            float timeBetweenChomps = talkTime / chomps;
            while (chomps > 0)
            {
                if (newMacro != Macro.TalkDemon && newMacro != Macro.TalkScared)
                {
                    // Random.Range with int arguments excludes the maximum, so each test passes
                    // only on 0, a 1 in 6 chance per chomp; only plain Talk gets these extra
                    // blinks and glances.
                    if (Random.Range(0, 6) < 1)
                    {
                        Blink(defaultEyeClosedRotation, 0.1f);
                    }

                    if (Random.Range(0, 6) < 1)
                    {
                        MoveEyes(new Vector2(Random.Range(-20f, 20f), Random.Range(-20f, 20f)), 1.0f);
                    }
                }
                OpenMouth(Utils.RandomFromRange(mouthOpenTime));
                yield return new WaitForSeconds(Random.Range(timeBetweenChomps * 0.5f, timeBetweenChomps * 1.5f));
                chomps--;
            }
        }
        else if (newMacro == Macro.Scream)
        {
            // Ears and a -79 lid pose for 1 s, then the mouth holds for 1.4 s while the eyes dart
            // 4 to 7 times, since the int maximum 8 is excluded.
            float screamTime = 1.0f;
            MoveEars(defaultEarMovedRotation * 0.5f, screamTime);
            Blink(-79, screamTime);
            yield return new WaitForSeconds(screamTime);
            float lookTime = 1.4f;
            OpenMouth(lookTime);

            float startDir = 1;

            int looks = Random.Range(4, 8);
            float timeBetweenLooks = lookTime / looks;
            while (looks > 0)
            {
                // x is random per look while y alternates with startDir 1: an even count gives -55
                // and an odd one +55; with 5 looks the gap is 1.4 / 5 = 0.28 s.
                MoveEyes(new Vector2(Random.Range(-66f, 66f), startDir * 55 * (looks % 2 == 0 ? -1 : 1)), timeBetweenLooks);
                yield return new WaitForSeconds(timeBetweenLooks);
                looks--;
            }
        }
        // currentCallback is cleared before firing so a PlayMacro from the callback, or a later
        // one, does not fire it a second time.
        if (callback != null)
        {
            currentCallback = null;
            callback();
        }
        yield return 0;
    }

    /// <summary>
    /// Called at the start of every ramp-up and ramp-down in the channel routines.
    /// </summary>
    public void PlayServoSound()
    {
        AudioController.Play("servo", transform);
    }

    private void OpenMouth(float mouthStayOpenTime)
    {
        if (openMouthCoroutine != null)
        {
            StopCoroutine(openMouthCoroutine);
        }

        openMouthCoroutine = StartCoroutine(OpenMouthRoutine(mouthStayOpenTime));
    }

    /// <summary>
    /// Drives blend shape 0 of flesh, whose weight is on a 0 to 100 scale, so the curve is
    /// evaluated on 0..1 and multiplied by 100. Ramp-up begins at the curve's value for t = 0, not
    /// at the current weight, so a restarted chomp reopens from that value.
    /// </summary>
    private IEnumerator OpenMouthRoutine(float mouthStayOpenTime)
    {
        int blend = 0;
        float blendWeight = flesh.GetBlendShapeWeight(blend);

        float maxTime = Utils.RandomFromRange(mouthMoveTime);
        float timer = maxTime;


        PlayServoSound();
        //Ramp up the mouth
        while (timer >= 0)
        {
            // timer counts down from maxTime, so t climbs from 0; the loop exits once timer drops
            // below 0, after a frame with t at most 1.
            blendWeight = 1.0f - (timer / maxTime);
            flesh.SetBlendShapeWeight(blend, mouthOpenCurve.Evaluate(blendWeight) * 100f);
            yield return 0;

            timer -= 1 * Time.deltaTime;
        }

        // Set to fully open so the hold pose does not depend on the last frame's t.
        blendWeight = 100f;
        flesh.SetBlendShapeWeight(blend, blendWeight);


        yield return new WaitForSeconds(mouthStayOpenTime);

        PlayServoSound();

        //Ramp down the mouth:
        maxTime = Utils.RandomFromRange(mouthMoveTime);
        timer = maxTime;
        while (timer >= 0)
        {
            // t falls from 1 toward 0, closing along the same curve in reverse; afterward the
            // weight is set to 0.
            blendWeight = timer / maxTime;
            flesh.SetBlendShapeWeight(blend, mouthOpenCurve.Evaluate(blendWeight) * 100f);
            yield return 0;

            timer -= 1 * Time.deltaTime;
        }

        blendWeight = 0;
        flesh.SetBlendShapeWeight(blend, blendWeight);
    }

    private void Blink(float eyeCloseRotation, float eyeStayBlinkedTime)
    {
        if (blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
        }

        blinkCoroutine = StartCoroutine(BlinkRoutine(eyeCloseRotation, eyeStayBlinkedTime));
    }

    /// <summary>
    /// Moves only the x angle of both lids: from the current angle to eyeCloseRotation plus a
    /// per-lid offset, a hold, then to restingEyelidRotation.
    /// </summary>
    private IEnumerator BlinkRoutine(float eyeCloseRotation, float eyeStayBlinkedTime)
    {
        float t = 0;
        float maxTime = Utils.RandomFromRange(eyeCloseTime);
        float timer = maxTime;

        // The start is the pose's angle in degrees, read from -180 to 180 so that a lid at a
        // negative angle ramps the short way.
        float startingLeftEyelidRotation = Mathf.DeltaAngle(0f, eyelidLeft.transform.localEulerAngles.x);
        float startingRightEyelidRotation = Mathf.DeltaAngle(0f, eyelidRight.transform.localEulerAngles.x);
        // Offsets are drawn once and used in both ramps, so ramp-down begins at the angle ramp-up
        // ended on.
        float leftDegreeVariance = Utils.RandomFromRange(eyelidVariance);
        float rightDegreeVariance = Utils.RandomFromRange(eyelidVariance);

        PlayServoSound();

        //Ramp up:
        while (timer >= 0)
        {
            t = 1.0f - (timer / maxTime);

            Vector3 rightRot = eyelidRight.localRotation.eulerAngles;
            rightRot.x = Mathf.Lerp(startingRightEyelidRotation, eyeCloseRotation + rightDegreeVariance, eyelidCurve.Evaluate(t));
            eyelidRight.localRotation = Quaternion.Euler(rightRot);

            Vector3 leftRot = eyelidLeft.localRotation.eulerAngles;
            leftRot.x = Mathf.Lerp(startingLeftEyelidRotation, eyeCloseRotation + leftDegreeVariance, eyelidCurve.Evaluate(t));
            eyelidLeft.localRotation = Quaternion.Euler(leftRot);
            yield return 0;

            timer -= 1 * Time.deltaTime;
        }

        yield return new WaitForSeconds(eyeStayBlinkedTime);

        PlayServoSound();

        //Ramp down:
        maxTime = Utils.RandomFromRange(eyeCloseTime) * 2;
        timer = maxTime;
        while (timer >= 0)
        {
            t = timer / maxTime;

            Vector3 rightRot = eyelidRight.localRotation.eulerAngles;
            rightRot.x = Mathf.Lerp(restingEyelidRotation, eyeCloseRotation + rightDegreeVariance, eyelidCurve.Evaluate(t));
            eyelidRight.localRotation = Quaternion.Euler(rightRot);

            Vector3 leftRot = eyelidLeft.localRotation.eulerAngles;
            leftRot.x = Mathf.Lerp(restingEyelidRotation, eyeCloseRotation + leftDegreeVariance, eyelidCurve.Evaluate(t));
            eyelidLeft.localRotation = Quaternion.Euler(leftRot);

            yield return 0;

            timer -= 1 * Time.deltaTime;
        }
    }

    private void MoveEars(float earRotation, float earStayTime)
    {
        if (earCoroutine != null)
        {
            StopCoroutine(earCoroutine);
        }

        earCoroutine = StartCoroutine(EarRoutine(earRotation, earStayTime));
    }

    /// <summary>
    /// Follows the BlinkRoutine pattern on the ears' z angles, using eyelidCurve. The right ear
    /// aims at -earRotation so the ears mirror: 15 gives left +15 and right -15 before offsets.
    /// Ramp-down ends at restingEarRotation.
    /// </summary>
    private IEnumerator EarRoutine(float earRotation, float earStayTime)
    {
        float t = 0;
        float maxTime = Utils.RandomFromRange(earMoveTime);
        float timer = maxTime;

        float startingLeftEarRotation = Mathf.DeltaAngle(0f, earLeft.transform.localEulerAngles.z);
        float startingRightEarRotation = Mathf.DeltaAngle(0f, earRight.transform.localEulerAngles.z);
        float leftDegreeVariance = Utils.RandomFromRange(earVariance);
        float rightDegreeVariance = Utils.RandomFromRange(earVariance);

        PlayServoSound();

        //Ramp up:
        while (timer >= 0)
        {
            t = 1.0f - (timer / maxTime);

            Vector3 rightRot = earRight.localRotation.eulerAngles;
            rightRot.z = Mathf.Lerp(startingRightEarRotation, -earRotation + rightDegreeVariance, eyelidCurve.Evaluate(t));
            earRight.localRotation = Quaternion.Euler(rightRot);

            Vector3 leftRot = earLeft.localRotation.eulerAngles;
            leftRot.z = Mathf.Lerp(startingLeftEarRotation, earRotation + leftDegreeVariance, eyelidCurve.Evaluate(t));
            earLeft.localRotation = Quaternion.Euler(leftRot);
            yield return 0;

            timer -= 1 * Time.deltaTime;
        }

        yield return new WaitForSeconds(earStayTime);

        PlayServoSound();

        //Ramp down:
        maxTime = Utils.RandomFromRange(earMoveTime) * 2;
        timer = maxTime;
        while (timer >= 0)
        {
            t = timer / maxTime;

            Vector3 rightRot = earRight.localRotation.eulerAngles;
            rightRot.z = Mathf.Lerp(restingEarRotation, -earRotation + rightDegreeVariance, eyelidCurve.Evaluate(t));
            earRight.localRotation = Quaternion.Euler(rightRot);

            Vector3 leftRot = earLeft.localRotation.eulerAngles;
            leftRot.z = Mathf.Lerp(restingEarRotation, earRotation + leftDegreeVariance, eyelidCurve.Evaluate(t));
            earLeft.localRotation = Quaternion.Euler(leftRot);

            yield return 0;

            timer -= 1 * Time.deltaTime;
        }
    }

    private void MoveEyes(Vector2 newRot, float eyeStayTime)
    {
        if (eyeRoutine != null)
        {
            StopCoroutine(eyeRoutine);
        }
        eyeRoutine = StartCoroutine(MoveEyeRoutine(newRot, eyeStayTime));
    }

    /// <summary>
    /// Blends whole local rotations with Quaternion.Lerp from the current rotation to Euler(x, y +
    /// offset, 0), so offsets shift only the y angle and the target has no z roll. Ramp-down
    /// returns to restingEyeRotation over twice a drawn eyeMoveTime.
    /// </summary>
    private IEnumerator MoveEyeRoutine(Vector2 eyeRotation, float eyeStayTime)
    {
        float t = 0;
        float maxTime = Utils.RandomFromRange(eyeMoveTime);
        float timer = maxTime;


        Quaternion startingLeftEyeRotation = eyeLeft.transform.localRotation;
        Quaternion startingRightEyeRotation = eyeRight.transform.localRotation;
        float leftDegreeVariance = Utils.RandomFromRange(eyeVariance);
        float rightDegreeVariance = Utils.RandomFromRange(eyeVariance);

        PlayServoSound();

        //Ramp up:
        while (timer >= 0)
        {
            t = 1.0f - (timer / maxTime);

            Quaternion rightRot = eyeRight.localRotation;
            rightRot = Quaternion.Lerp(startingRightEyeRotation, Quaternion.Euler(new Vector3(eyeRotation.x, eyeRotation.y + rightDegreeVariance, 0)), eyelidCurve.Evaluate(t));
            eyeRight.localRotation = rightRot;

            Quaternion leftRot = eyeLeft.localRotation;
            leftRot = Quaternion.Lerp(startingLeftEyeRotation, Quaternion.Euler(new Vector3(eyeRotation.x, eyeRotation.y + leftDegreeVariance, 0)), eyelidCurve.Evaluate(t));
            eyeLeft.localRotation = leftRot;

            yield return 0;

            timer -= 1 * Time.deltaTime;
        }

        yield return new WaitForSeconds(eyeStayTime);

        PlayServoSound();

        //Ramp down:
        maxTime = Utils.RandomFromRange(eyeMoveTime) * 2;
        timer = maxTime;
        while (timer >= 0)
        {
            t = timer / maxTime;

            Quaternion rightRot = eyeRight.localRotation;
            rightRot = Quaternion.Lerp(restingEyeRotation, Quaternion.Euler(new Vector3(eyeRotation.x, eyeRotation.y + rightDegreeVariance, 0)), eyelidCurve.Evaluate(t));
            eyeRight.localRotation = rightRot;

            Quaternion leftRot = eyeLeft.localRotation;
            leftRot = Quaternion.Lerp(restingEyeRotation, Quaternion.Euler(new Vector3(eyeRotation.x, eyeRotation.y + leftDegreeVariance, 0)), eyelidCurve.Evaluate(t));
            eyeLeft.localRotation = leftRot;

            yield return 0;

            timer -= 1 * Time.deltaTime;
        }
    }

    #endregion Macro Actions
}
