/*
 * Drives a carried flashlight whose position follows a spring and whose light output depends on a
 * charge value in _lightTimer. Each physics step, FixedUpdate pulls the spring toward the current
 * target transform. Each LateUpdate reads the shake button, adds charge, drains one unit per
 * second and maps the remaining fraction through curves onto the spotlight, the buzz audio and the
 * emissive glow. A shake also starts a timer that switches the target to the shake template, with
 * looser spring settings, until the timer runs out. Start must run first, because it seeds the
 * spring, caches the glow materials and adds both audio sources.
 */
using UnityEngine;

public class FlashlightController : MonoBehaviour
{
    /// <summary>
    /// Multiplied by deltaTime as the Slerp factor in UpdateMovement; at 12 and a 0.02 s step, each
    /// step closes 24% of the remaining rotation gap.
    /// </summary>
    public float rotationEaseSpeed = 12f;

    /// <summary>
    /// Leash length: before each spring step, the spring position is pulled to at most this
    /// distance from the target.
    /// </summary>
    public float maxDistNormal = 0.5f;
    public float maxDistShake = 1f;

    public float positionAngNormal = 15f;
    public float positionDampNormal = 0.8f;

    public float positionAngShake = 15f;
    public float positionDampShake = 0.3f;

    /// <summary>
    /// A shake kicks the spring back this far along the shake template's forward axis, and half as
    /// far down its up axis.
    /// </summary>
    public float shakeDistance = 1f;
    /// <summary>
    /// Every shake resets the shake timer to this value, so the shake target stays in use this many
    /// seconds after the last shake.
    /// </summary>
    public float shakeEscapeTime = 1f;

    public float maxSpotlightIntensity = 0.3f;
    public Vector2 spotlightAngleRange = new Vector2(30f, 75f);
    public Vector2 spotlightRangeRange = new Vector2(10f, 22f);

    /// <summary>
    /// Charge cap, in seconds of the one-per-second drain; with 30 and chargePerShake 5, six shakes
    /// fill the light from empty.
    /// </summary>
    public float maxChargeTime = 30f;
    public float chargePerShake = 5f;

    public float maxGlowAmount = 1f;

    private float flickerTimeMax = 0.25f;
    /// <summary>
    /// The extra drain during a flicker is this fraction of maxChargeTime per second: 0.2 × 30
    /// gives 6 units per second on top of the normal 1.
    /// </summary>
    private float flickerPowerDrainPerSecond = 0.2f;
    private float flickerCycleUpdateChance = 0.5f;

    private bool _isCarryingFlashlight = false;

    public GameObject flashlight;
    public Transform flashlightTemplate;
    public Transform flashlightShakeTemplate;

    /// <summary>
    /// Either flashlightTemplate or flashlightShakeTemplate; LateUpdate switches it and
    /// UpdateMovement follows it.
    /// </summary>
    Transform currentTarget;

    public TorvaBexSpringVector3 positionSpring;

    bool _isShaking = false;
    float _shakeTimer = 0f;

    [Header("Spotlight")]
    public Light spotlight;
    public AnimationCurve lightAngleCurve;
    public AnimationCurve lightIntensityCurve;

    float _lightTimer = 0f;

    [Header("Rendering")]
    public Renderer[] glowingRenderers;
    /// <summary>
    /// Per-renderer material copies taken in Start; every LateUpdate writes the glow colour into
    /// them.
    /// </summary>
    Material[] glowMats;
    public AnimationCurve glowCurve;
    public Color glowBaseColor;

    public AudioClip shakeClip;
    public AudioClip buzzClip;
    AudioSource _audioSource;
    AudioSource _buzzSource;

    float currentFlickerTime = 0f;
    bool flickerCycleOn = false;

    void Start()
    {
        RM.flashlight = this;

        positionSpring.CurrentPos = flashlightTemplate.position;
        positionSpring.TargetValue = flashlightTemplate.position;
        currentTarget = flashlightTemplate;

        glowMats = new Material[glowingRenderers.Length];
        for (int i = 0; i < glowingRenderers.Length; i++)
        {
            // Renderer.materials returns instanced copies, so emission changes affect only this
            // renderer's first material.
            glowMats[i] = glowingRenderers[i].materials[0];
        }

        // Hides the flashlight and clears the carry flag until SetFlashlight(true) is called.
        SetFlashlight(false);

        _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.bypassEffects = true;
        _audioSource.clip = shakeClip;

        _buzzSource = gameObject.AddComponent<AudioSource>();
        _buzzSource.bypassEffects = true;
        _buzzSource.clip = buzzClip;
        _buzzSource.loop = true;

        flashlight.SetLayer(LayerMask.NameToLayer("Carryable"), false);
    }

    /// <summary>
    /// While true, shakes still move the light, set the shake timer and make noise, but add no
    /// charge.
    /// </summary>
    bool freezeCharge = false;

    public void FreezeCharge()
    {
        freezeCharge = true;
    }
    public void UnfreezeCharge()
    {
        freezeCharge = false;
    }

    public bool GetIsCarrying()
    {
        return _isCarryingFlashlight;
    }

    /// <summary>
    /// Returns 1 whenever RM.lightsController.AreLightsOn() is true; otherwise the charge fraction,
    /// so 15 of 30 gives 0.5.
    /// </summary>
    public float GetLightPercentage()
    {
        if (RM.lightsController.AreLightsOn())
            return 1f;
        return _lightTimer / maxChargeTime;
    }

    /// <summary>
    /// The danger sound starts only when no flicker is running, so repeated calls just refresh the
    /// 0.25 s window. The first on/off phase is random, with a 50% chance each way.
    /// </summary>
    public void RequestFlicker()
    {
        if (currentFlickerTime <= 0f)
        {
            AudioController.Play("flashlight_danger", transform);
        }
        currentFlickerTime = flickerTimeMax;
        flickerCycleOn = Random.value < flickerCycleUpdateChance;
    }

    public void MaxLight()
    {
        _lightTimer = maxChargeTime;
    }

    /// <summary>
    /// Carrying snaps the spring and the object to the normal template and clears shaking. Dropping
    /// hides the object.
    /// </summary>
    public void SetFlashlight(bool carry)
    {
        if (carry)
        {
            flashlight.SetActive(true);

            positionSpring.CurrentPos = flashlightTemplate.position;
            flashlight.transform.position = positionSpring.CurrentPos;
            flashlight.transform.rotation = flashlightTemplate.rotation;
            positionSpring.TargetValue = flashlightTemplate.position;
            currentTarget = flashlightTemplate;

            _isShaking = false;

            // Sets the spring's start 2 units below the target so it rises into view. The first
            // UpdateMovement step leashes it to 0.5 below (maxDistNormal) and springs up from
            // there.
            positionSpring.CurrentPos += Vector3.down * 2f;
        }
        else
        {
            flashlight.SetActive(false);
        }

        _isCarryingFlashlight = carry;
    }

    private void FixedUpdate()
    {
        if (_isShaking)
            UpdateMovement(currentTarget, maxDistShake, positionAngShake, positionDampShake);
        else
            UpdateMovement(currentTarget, maxDistNormal, positionAngNormal, positionDampNormal);
    }

    private void LateUpdate()
    {
        if (_isCarryingFlashlight && GS.acceptInput)
        {
            if (Input.GetButtonDown("ShakeFlashlight"))
            {
                // The shake timer set just below is checked later in this same LateUpdate, so the
                // target switches now and the next FixedUpdate already uses the shake settings.
                positionSpring.CurrentPos += flashlightShakeTemplate.forward * -shakeDistance;
                positionSpring.CurrentPos += flashlightShakeTemplate.up * -shakeDistance * 0.5f;

                _shakeTimer = shakeEscapeTime;
                if (!freezeCharge)
                {
                    _lightTimer += chargePerShake;
                    // The per-frame drain stops at zero, so a shake from empty gives a full
                    // chargePerShake.
                    _lightTimer = Mathf.Clamp(_lightTimer, 0f, maxChargeTime);
                }

                if (shakeClip)
                {
                    _audioSource.volume = Random.Range(0.8f, 1f);
                    _audioSource.pitch = Random.Range(0.95f, 1.25f);
                    _audioSource.Play();

                    // The buzz loop starts on the first shake and is never stopped here; its
                    // volume follows the charge further down instead.
                    if (!_buzzSource.isPlaying)
                        _buzzSource.Play();
                }
                // Each shake passes the player's position to RM.mamaManager.OnNoise.
                RM.mamaManager.OnNoise(RM.fpsController.transform.position, false);
            }
        }

        // Charge fraction, 1 when full and 0 when empty.
        float p = _lightTimer / maxChargeTime;

        // The light is set from the charge as it stood before this frame's drain is applied.
        spotlight.intensity = lightIntensityCurve.Evaluate(p) * maxSpotlightIntensity;
        spotlight.spotAngle = Mathf.Lerp(spotlightAngleRange.x, spotlightAngleRange.y, lightAngleCurve.Evaluate(p));
        // Range reuses lightAngleCurve, so the spot angle and the range widen together.
        spotlight.range = Mathf.Lerp(spotlightRangeRange.x, spotlightRangeRange.y, lightAngleCurve.Evaluate(p));
        _lightTimer = Mathf.Max(_lightTimer - 1f * Time.deltaTime, 0f);

        _buzzSource.volume = lightIntensityCurve.Evaluate(p) * 0.8f;
        _buzzSource.pitch = Mathf.Lerp(0.5f, 1f, lightIntensityCurve.Evaluate(p));

        Color col = Color.Lerp(Color.black, (glowBaseColor * maxGlowAmount), glowCurve.Evaluate(p));
        for (int i = 0; i < glowMats.Length; i++)
            glowMats[i].SetColor("_EmissionColor", col);

        // While the timer is positive the shake target is used; once it reaches zero or below, the
        // normal target returns.
        if (_shakeTimer > 0)
        {
            if (!_isShaking)
            {
                _isShaking = true;
                currentTarget = flashlightShakeTemplate;
            }

            _shakeTimer -= 1f * Time.deltaTime;
        }
        else
        {
            if (_isShaking)
            {
                _isShaking = false;
                currentTarget = flashlightTemplate;
            }
        }
        if (currentFlickerTime > 0f)
        {
            // With the defaults, a 0.25 s flicker removes 30 × 0.2 × 0.25 = 1.5 units, besides the
            // normal drain.
            _lightTimer -= maxChargeTime * flickerPowerDrainPerSecond * Time.deltaTime;
            _lightTimer = Mathf.Max(_lightTimer, 0f);
            if (!flickerCycleOn)
            {
                // This overrides the intensity only for this frame, because the next LateUpdate
                // recomputes it from the curve.
                spotlight.intensity = Random.Range(0.01f, spotlight.intensity * 0.5f);
            }
            // Each frame has a 50% chance to toggle between full and dimmed, which produces the
            // irregular flicker.
            if (Random.value < flickerCycleUpdateChance)
            {
                flickerCycleOn = !flickerCycleOn;
            }
            currentFlickerTime -= Time.deltaTime;

            //Stop sound when the flicker ends
            if (currentFlickerTime <= 0f)
            {
                AudioController.Stop("flashlight_danger");
            }
        }
    }

    /// <summary>
    /// Leashes the spring position toward the target, then advances the spring with the given
    /// settings and copies the result to the flashlight. Rotation bypasses the spring and eases
    /// directly toward the target.
    /// </summary>
    void UpdateMovement(Transform target, float maxDist, float springAng, float springDamp)
    {
        positionSpring.TargetValue = target.position;

        float dist = Vector3.Distance(positionSpring.CurrentPos, target.position);
        // With dist 1.5 and maxDist 0.5, the position moves 1.0 toward the target, leaving it
        // exactly 0.5 away.
        if (dist > maxDist)
        {
            Vector3 dir = target.position - positionSpring.CurrentPos;
            dir = dir.normalized;
            dir *= (dist - maxDist);

            positionSpring.CurrentPos += dir;
        }

        positionSpring.AngularFrequency = springAng;
        positionSpring.DampingRatio = springDamp;
        positionSpring.Update();
        flashlight.transform.position = positionSpring.CurrentPos;

        flashlight.transform.rotation = Quaternion.Slerp(flashlight.transform.rotation, target.rotation, rotationEaseSpeed * Time.deltaTime);
    }

    /// <summary>
    /// False when the flashlight is not carried, even if charge remains.
    /// </summary>
    public bool IsGlowing()
    {
        if (!GetIsCarrying())
            return false;
        return _lightTimer > 0f;
    }

    public bool IsShaking()
    {
        return _isShaking;
    }

    /// <summary>
    /// The die sound plays only if charge remained. makeSound does not affect that sound; it only
    /// decides whether tattletail and mamaManager are notified, even when the light was already
    /// empty.
    /// </summary>
    public void KillLight(bool makeSound = true)
    {
        if (_lightTimer > 0f)
        {
            _lightTimer = 0f;
            AudioController.Play("flashlight_die", transform);
        }

        if (makeSound)
        {
            RM.tattletail.OnFlashlightKilled();
            RM.mamaManager.OnFlashlightKilled();
        }
    }
    /// <summary>
    /// Empties the charge with no sound and no notifications.
    /// </summary>
    public void ZeroOutLightTimer()
    {
        _lightTimer = 0f;
    }
}
