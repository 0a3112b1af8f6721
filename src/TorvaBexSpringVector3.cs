/*
 * Serializable spring state that moves CurrentPos toward TargetValue; the owner calls Update each
 * frame, which solves one step and writes position and velocity back into the fields.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class TorvaBexSpringVector3
{
    public Vector3 TargetValue;
    public Vector3 CurrentPos;
    public Vector3 CurrentVelocity;


    public float AngularFrequency = 10f;
    public float DampingRatio = 1f;
    public bool useUnscaledTime;

    public TorvaBexSpringVector3()
    {
     
    }

    public void Update()
    {
        float dt = Time.deltaTime;
        // Unscaled time keeps the spring moving while Time.timeScale is 0.
        if (useUnscaledTime)
        {
            dt = Time.unscaledDeltaTime;
        }

        TorvaBexSpring.CalcDampedSimpleHarmonicMotion(CurrentPos, CurrentVelocity, TargetValue, dt, AngularFrequency,
            DampingRatio, out CurrentPos, out CurrentVelocity);
    }
}
