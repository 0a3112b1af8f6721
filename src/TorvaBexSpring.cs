/*
 * Damped spring helpers that pull values toward a target. The instance side holds an equilibrium
 * point and a Rigidbody: UpdateSpring reads the body's state, advances each axis one
 * Time.deltaTime step through the closed-form CalcDampedSimpleHarmonicMotion, and writes back only
 * velocity. The static CalcSpring overloads are simpler per-step float formulas, and a Vector3
 * solver overload mirrors the float one.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TorvaBexSpring
{
	public Vector3 springPos;
	public Rigidbody body;
	/// <summary>
	/// Overwritten by every UpdateSpring(bool) call, which reads body.velocity as its input, not
	/// this field.
	/// </summary>
	private Vector3 currentVelocity;

	/// <summary>
	/// The defaults, 10 and a ratio of 1, select the critically damped branch of the solver.
	/// </summary>
	public float AngularFrequency = 10f;
	public float DampingRatio = 1f;

	public void SetVelocity(Vector3 v)
	{
		currentVelocity = v;
	}

	public Vector3 GetVelocity()
	{
		return currentVelocity;
	}

	/// <summary>
	/// body must be assigned first. The solved position is discarded and only velocity is written,
	/// so the Rigidbody's own simulation moves it; with applyVelocity false the result is only
	/// stored.
	/// </summary>
	public void UpdateSpring(bool applyVelocity = true)
	{
		Vector3 newPos;
		UpdateSpring(body.position, body.velocity, out newPos, out currentVelocity);
		if (applyVelocity)
		{
			body.velocity = currentVelocity;
		}
	}

	public void UpdateSpring(Vector3 pos, Vector3 velocity, out Vector3 newPos, out Vector3 newVelocity)
	{
		CalcDampedSimpleHarmonicMotion(pos.x, velocity.x, springPos.x, Time.deltaTime,
			AngularFrequency, DampingRatio, out newPos.x, out newVelocity.x);
        
		CalcDampedSimpleHarmonicMotion(pos.y, velocity.y, springPos.y, Time.deltaTime,
			AngularFrequency, DampingRatio, out newPos.y, out newVelocity.y);
        
		CalcDampedSimpleHarmonicMotion(pos.z, velocity.z, springPos.z, Time.deltaTime,
			AngularFrequency, DampingRatio, out newPos.z, out newVelocity.z);
	}

	public static void CalcSpring(float currentPos, float targetPos, float currentVel, float timeToReach90Percent, float dt,
		out float newPos, out float newVel)
	{
		// k is the fraction covered this step; e.g. dt 0.02 and a 0.5 s target give k = 0.15, and
		// once k reaches 1 the value snaps to the target with zero velocity.
		float k = dt * 3.75f / timeToReach90Percent;
		if (k >= 1)
		{
			newPos = targetPos;
			newVel = 0;
			return;
		}

		float metaDest = targetPos - currentPos;
		float metaAcc = metaDest - 2 * currentVel;

		//apply values
		newPos = currentPos + currentVel * k;
		newVel = currentVel + metaAcc * k;
	}


	public static float CalcSpring(float offsetFromTarget, float currentVelocity, float dt,
		float springFrequency, float damping)
	{
        
        
		//spring equation
		float angF = springFrequency;
		// offsetFromTarget acts as current minus target: a positive offset yields negative
		// acceleration, and the 2·angF·velocity term is critical damping for angF.
		float acc = -angF * angF * offsetFromTarget - 2 * angF * currentVelocity; // Accelleration
		float newVel = currentVelocity + acc * dt + damping * dt;
		return newVel;//The new velocity towards the target
	}

	public static float CalcSpring(float offsetFromTarget, float currentVelocity, float dt)
	{
		//calc defualt values
		float damping = 0;
		// Frequency grows with distance but never drops below 9; e.g. offset 30 gives 10, while
		// offset 6 gives 2, raised to 9.
		float sFrequency = Mathf.Max(
			Mathf.Abs(offsetFromTarget / 3), 9);


		//return spring value
		return CalcSpring(offsetFromTarget, currentVelocity, dt, sFrequency, damping);
	}

	/// <summary>
	/// Exact one-step solution of x'' + 2ζωx' + ω²x = 0, with x the offset from equilibriumPos, so
	/// it holds for any deltaTime.
	/// </summary>
	public static void CalcDampedSimpleHarmonicMotion(float currentPos, float currentVel, float equilibriumPos, float deltaTime,
		float angularFrequency,
		float dampingRatio, out float pPos, out float pVel)
	{
		if (angularFrequency < 0.0001f)
		{
			pPos = currentPos;
			pVel = currentVel;
			return;
		}

		if (dampingRatio < 0f)
			dampingRatio = 0f;


		float offset = currentPos - equilibriumPos;
		float velocity = currentVel;
		// Ratios within 0.0001 of 1 use the critical branch because zb here and omegaD below
		// approach zero there and are divisors.
		if (dampingRatio > 1.0001f)
		{
			float za = -angularFrequency * dampingRatio;
			float zb = angularFrequency * Mathf.Sqrt(dampingRatio * dampingRatio - 1f);
			float z1 = za - zb;
			float z2 = za + zb;
			float expZ1 = Mathf.Exp(z1 * deltaTime);
			float expZ2 = Mathf.Exp(z2 * deltaTime);
			// c1 and c2 solve offset = c1 + c2 and velocity = c1·z1 + c2·z2.
			float c1 = (velocity - offset * z2) / (-2f * zb);
			float c2 = offset - c1;
			pPos = equilibriumPos + c1 * expZ1 + c2 * expZ2;
			pVel = c1 * z1 * expZ1 + c2 * z2 * expZ2;
			return;
		}
		if (dampingRatio > 0.9999f)
		{
			float expTerm = Mathf.Exp(-angularFrequency * deltaTime);
			float b1 = velocity + angularFrequency * offset;
			float b0 = offset;
			// Offset follows (b0 + b1·t)·e^(−ωt); e.g. ω 10, dt 0.1, offset 1, velocity 0 gives
			// offset 0.736 and velocity −3.68.
			float critOffset = (b1 * deltaTime + b0) * expTerm;
			pPos = equilibriumPos + critOffset;
			pVel = b1 * expTerm - critOffset * angularFrequency;
			return;
		}
		else
		{
			float omegaZeta = angularFrequency * dampingRatio;
			float omegaD = angularFrequency * Mathf.Sqrt(1f - dampingRatio * dampingRatio);
			float envelope = Mathf.Exp(-omegaZeta * deltaTime);
			float cosTerm = Mathf.Cos(omegaD * deltaTime);
			float sinTerm = Mathf.Sin(omegaD * deltaTime);
			float a1 = offset;
			// a2 makes the derivative at t = 0 equal the starting velocity, while the envelope
			// decays and the terms oscillate at omegaD.
			float a2 = (velocity + omegaZeta * offset) / omegaD;
			pPos = equilibriumPos + envelope * (a1 * cosTerm + a2 * sinTerm);
			pVel = -envelope * ((a1 * omegaZeta - a2 * omegaD) * cosTerm + (a1 * omegaD + a2 * omegaZeta) * sinTerm);
			return;
		}
	}
    
	
	public static void CalcDampedSimpleHarmonicMotion(Vector3 currentPos, Vector3 currentVel, Vector3 equilibriumPos, float deltaTime,
		float angularFrequency,
		float dampingRatio, out Vector3 pPos, out Vector3 pVel)
	{
     
		if (angularFrequency < 0.0001f)
		{
			pPos = currentPos;
			pVel = currentVel;
			return;
		}

		if (dampingRatio < 0f)
			dampingRatio = 0f;


		Vector3 offset = currentPos - equilibriumPos;
		Vector3 velocity = currentVel;

		if (dampingRatio > 1.0001f)
		{
			float za = -angularFrequency * dampingRatio;
			float zb = angularFrequency * Mathf.Sqrt(dampingRatio * dampingRatio - 1f);
			float z1 = za - zb;
			float z2 = za + zb;
			float expZ1 = Mathf.Exp(z1 * deltaTime);
			float expZ2 = Mathf.Exp(z2 * deltaTime);
			Vector3 c1 = (velocity - offset * z2) / (-2f * zb);
			Vector3 c2 = offset - c1;
			pPos = equilibriumPos + c1 * expZ1 + c2 * expZ2;
			pVel = c1 * z1 * expZ1 + c2 * z2 * expZ2;
			return;
		}
		if (dampingRatio > 0.9999f)
		{
			float expTerm = Mathf.Exp(-angularFrequency * deltaTime);
			Vector3 b1 = velocity + angularFrequency * offset;
			Vector3 b0 = offset;
			Vector3 critOffset = (b1 * deltaTime + b0) * expTerm;
			pPos = equilibriumPos + critOffset;
			pVel = b1 * expTerm - critOffset * angularFrequency;
			return;
		}
		float omegaZeta = angularFrequency * dampingRatio;
		float omegaD = angularFrequency * Mathf.Sqrt(1f - dampingRatio * dampingRatio);
		float envelope = Mathf.Exp(-omegaZeta * deltaTime);
		float cosTerm = Mathf.Cos(omegaD * deltaTime);
		float sinTerm = Mathf.Sin(omegaD * deltaTime);
        
		Vector3 a1 = offset;
		Vector3 a2 = (velocity + omegaZeta * offset) / omegaD;
		pPos = equilibriumPos + envelope * (a1 * cosTerm + a2 * sinTerm);
		pVel = -envelope * ((a1 * omegaZeta - a2 * omegaD) * cosTerm + (a1 * omegaD + a2 * omegaZeta) * sinTerm);
		return;
	}
    
}
