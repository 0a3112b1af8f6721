/*
 * Each frame casts a ray from the centre of rayCam's view and, when it hits an Interactable, sets
 * the crosshair sprite and colour and the prompt text and animation to match the interactable's
 * state. It also passes press, hold and hover to the interactable. The sprite and text are only
 * pushed to their widgets when they change, so the prompt animation restarts only when the prompt
 * is new.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerActionController : MonoBehaviour
{
    public LayerMask rayMask;
    public float rayDist;
    public SuperTextMesh actionText;
    /// <summary>
    /// Saved in Start and restored whenever an interactable is hit, because the hold branch sets
    /// the read delay to zero.
    /// </summary>
    float startTextReadDelay;
    public Camera rayCam;

    public Image crosshair;

    private Sprite lastCrosshairSprite;

    public Sprite crosshairSpriteBasic;
    public Sprite crosshairSpriteInteract;
    public Color crosshairNormalColor;
    public Color crosshairHoverColor;

    private string lastActionText = string.Empty;

    void Start()
    {
        RM.playerActionController = this;
        startTextReadDelay = actionText.readDelay;
        actionText.text = string.Empty;
        actionText.Rebuild();
    }

    void Update()
    {
        Sprite targetSprite = crosshairSpriteBasic;

        // (0.5, 0.5) is the viewport centre; ViewportPointToRay ignores the z component.
        Ray ray = rayCam.ViewportPointToRay(Vector3.one * 0.5f);

        Debug.DrawRay(ray.origin, ray.direction, Color.blue, 0.1f);

        // Reset every frame; only the hold branch sets it again, so releasing the button or
        // looking away clears the bar.
        RM.hud.SetInteractionHold(0f);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, rayDist, rayMask))
        {
            // Only an Interactable on the collider's own GameObject is found.
            Interactable interactable = hit.collider.GetComponent<Interactable>();
            if (interactable)
            {
                actionText.readDelay = startTextReadDelay;
                if (interactable.currentState == Interactable.State.Enabled)
                {
                    targetSprite = crosshairSpriteInteract;
                    actionText.drawOrder = SuperTextMesh.DrawOrder.Random;
                    actionText.drawAnimName = "Blink";
                    crosshair.color = crosshairHoverColor;

                    // The press frame only calls OnInteract and leaves the prompt unchanged; later
                    // frames with the button held go to the hold branch.
                    if (Input.GetButtonDown("Interact"))
                    {
                        interactable.OnInteract();
                    }
                    else if (Input.GetButton("Interact"))
                    {
                        // Holding does nothing visible unless holdTime is positive and GetIsHeld()
                        // is true.
                        if (interactable.holdTime > 0f && interactable.GetIsHeld())
                        {
                            crosshair.color = Color.black;

                            RM.hud.SetInteractionHold(interactable.GetHoldProgress());
                            actionText.text = string.Empty;
                            actionText.readDelay = 0f;
                            interactable.OnHold();
                        }
                    }
                    else
                    {
                        string holdText = string.Empty;
                        if (interactable.holdTime > 0f)
                            holdText = "\n(HOLD)";
                        // An actionText of "Open" with holdTime 2 gives "<c=interact><j>[Open]"
                        // followed by a line break and "(HOLD)".
                        actionText.text = "<c=interact><j>[" + interactable.actionText + "]" + holdText;
                        interactable.OnHover();
                    }
                }
                else if (interactable.currentState == Interactable.State.Disabled)
                {
                    if (Input.GetButtonDown("Interact"))
                    {
                        interactable.OnInteractDisabled();
                    }
                    else
                    {
                        actionText.text = "<c=disabled>[" + interactable.actionText + "]\n(DISABLED)";
                        interactable.OnHover();
                    }

                    crosshair.color = crosshairNormalColor;
                    actionText.drawOrder = SuperTextMesh.DrawOrder.AllAtOnce;
                    actionText.drawAnimName = "Fade";
                    targetSprite = crosshairSpriteBasic;
                }
                else
                {
                    // Any other state shows no prompt and the basic crosshair.
                    crosshair.color = crosshairNormalColor;
                    targetSprite = crosshairSpriteBasic;
                    actionText.text = string.Empty;
                }
            }
            else
            {
                crosshair.color = crosshairNormalColor;
                actionText.text = string.Empty;
            }
        }
        else
        {
            crosshair.color = crosshairNormalColor;
            actionText.text = string.Empty;
        }

        if (targetSprite != lastCrosshairSprite)
            crosshair.sprite = targetSprite;

        lastCrosshairSprite = targetSprite;

        // An empty prompt plays its out-animation through Unread; non-empty text is rebuilt.
        // Comparing with last frame's text avoids restarting the animation every frame.
        if (actionText.text != lastActionText)
        {
            if (actionText.text == string.Empty)
                actionText.Unread();
            else
                actionText.Rebuild();
        }

        lastActionText = actionText.text;
    }
}
