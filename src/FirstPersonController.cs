/*
 * Moves and turns a first-person player from the mouse and movement axes, but only while it is
 * active, input is accepted and the console is closed. Yaw turns the body and a clamped pitch
 * turns the camera, and teleports set both through the same ApplyLook. Screenshake offsets the
 * camera from the rest position taken in Awake. The frame after the timer runs out puts the camera
 * back.
 */
using UnityEngine;

/// <summary>
/// The player: mouse look and walking from the input axes while active, teleports and screenshake.
/// </summary>
public class FirstPersonController : MonoBehaviour
{
    public Transform cameraTransform;
    public float walkSpeed = 2.5f;
    public float maxPitch = 85f;
    public float shakeScale = 0.1f;

    bool playerActive = true;
    float yaw;
    float pitch;
    Vector3 cameraRestPosition;
    float shakeTimer;
    float shakeAmount;

    void Awake()
    {
        RM.fpsController = this;
        cameraRestPosition = cameraTransform.localPosition;
        // Yaw starts from the current heading, so the first look update doesn't snap the body to
        // 0.
        yaw = transform.localRotation.eulerAngles.y;
    }

    void Start()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    void Update()
    {
        if (playerActive && GS.acceptInput && !GameConsole.GetIsConsoleOpen())
        {
            yaw += Input.GetAxis("Mouse X") * GD.mouseSensitivity;
            pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * GD.mouseSensitivity, -maxPitch, maxPitch);
            ApplyLook();

            Vector3 move = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal");
            // The length is capped at 1, so walking diagonally (a length of about 1.41) is no
            // faster than walking straight. A partial stick tilt keeps its smaller speed.
            if (move.magnitude > 1f)
                move = move.normalized;
            transform.position += move * walkSpeed * Time.deltaTime;
        }

        if (shakeTimer > 0f)
        {
            shakeTimer -= Time.deltaTime;
            cameraTransform.localPosition = cameraRestPosition + Random.insideUnitSphere * shakeAmount * shakeScale;
        }
        else
        {
            cameraTransform.localPosition = cameraRestPosition;
        }
    }

    void ApplyLook()
    {
        transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
        cameraTransform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
    }

    public void SetPlayerActive(bool active)
    {
        playerActive = active;
    }

    /// <summary>
    /// orientation.x is the camera's pitch and orientation.y the body's yaw.
    /// </summary>
    public void TeleportPlayer(Vector3 position, Vector3 orientation)
    {
        transform.position = position;
        yaw = orientation.y;
        // Euler angles arrive as 0 to 360, so 350 becomes -10. This keeps pitch in the signed
        // range that Update clamps to ±maxPitch.
        pitch = orientation.x > 180f ? orientation.x - 360f : orientation.x;
        ApplyLook();
    }

    /// <summary>
    /// Shakes the camera for duration seconds; a new request replaces the one running.
    /// </summary>
    public void RequestScreenshake(float duration, float amount)
    {
        shakeTimer = duration;
        shakeAmount = amount;
    }
}
