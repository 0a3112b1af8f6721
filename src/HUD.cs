/*
 * Keeps the on-screen readouts current. Each frame it rewrites the pet's need percentages while
 * they are switched on, clears a timed hint when its countdown ends, and fades the noise
 * indicator. Other code drives it through the public setters. Awake stores it in RM.hud and hides
 * the stats, hold bar and indicator until a setter shows them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest and hint texts, the pet's needs, the hold bar and the noise indicator.
/// </summary>
public class HUD : MonoBehaviour
{
    public SuperTextMesh questText;
    public SuperTextMesh hintText;
    public GameObject tattletailStatsHolder;
    public Text tattletailStatsText;
    public Image holdBar;
    public CanvasGroup noiseIndicator;
    public float noiseFadeSpeed = 1f;

    bool showTattletailStats;
    float hintTimer;

    void Awake()
    {
        RM.hud = this;
        tattletailStatsHolder.SetActive(false);
        holdBar.enabled = false;
        noiseIndicator.alpha = 0f;
    }

    void Update()
    {
        if (showTattletailStats && RM.tattletail != null)
        {
            TattletailNeeds needs = RM.tattletail.GetNeeds();
            // Percent rounds each need to a whole percent without clamping: 0.456 shows as 46% and
            // 1.2 as 120%.
            tattletailStatsText.text = "Hunger " + Percent(needs.GetHunger()) + "  Grooming " + Percent(needs.GetDirtiness()) + "  Battery " + Percent(needs.GetBattery());
        }

        if (hintTimer > 0f)
        {
            hintTimer -= Time.deltaTime;
            if (hintTimer <= 0f)
            {
                hintText.text = string.Empty;
                hintText.Unread();
            }
        }

        // The indicator loses noiseFadeSpeed of alpha per second. At the default of 1, a full
        // flash is gone in one second and a half flash in half a second.
        noiseIndicator.alpha = Mathf.Max(0f, noiseIndicator.alpha - noiseFadeSpeed * Time.deltaTime);
    }

    static string Percent(float value)
    {
        return Mathf.RoundToInt(value * 100f) + "%";
    }

    public void ShowTattletailStats(bool show)
    {
        showTattletailStats = show;
        tattletailStatsHolder.SetActive(show);
    }

    /// <summary>
    /// Flashes the noise indicator, fully for a big noise.
    /// </summary>
    public void OnNoise(bool bigNoise)
    {
        // Max keeps a small noise from dimming a brighter flash that is still fading: an alpha of
        // 0.8 stays 0.8.
        noiseIndicator.alpha = Mathf.Max(noiseIndicator.alpha, bigNoise ? 1f : 0.5f);
    }

    /// <summary>
    /// Fills the hold bar; zero hides it.
    /// </summary>
    public void SetInteractionHold(float progress)
    {
        holdBar.enabled = progress > 0f;
        holdBar.fillAmount = progress;
    }

    public void SetNewQuest(string text)
    {
        questText.text = text;
        questText.Rebuild();
    }

    public void ClearQuest()
    {
        questText.text = string.Empty;
        questText.Unread();
    }

    public void SetNewHint(string text, float seconds)
    {
        hintText.text = text;
        hintText.Rebuild();
        // A time of zero or less is never counted down, so that hint stays until the next
        // SetNewHint.
        hintTimer = seconds;
    }
}
