/// <summary>
/// Names of sounds in the AudioController.
/// </summary>
public static class AudioID
{
    /// <summary>
    /// Each value equals its own name and must stay equal to an item name added in
    /// AudioControllerPrefab in Scenes.
    /// </summary>
    public const string mama_alert_enter = "mama_alert_enter";
    public const string mama_bark = "mama_bark";
    public const string mama_idle = "mama_idle";
    public const string mama_idle_alert = "mama_idle_alert";
    public const string mama_music = "mama_music";
    public const string mama_run = "mama_run";
    public const string mama_run_enter = "mama_run_enter";
    public const string music_sting_alert = "music_sting_alert";
}
