using UnityEngine;

/// <summary>
/// LOS: Line of sight
/// </summary>
public static class LOSUtil
{
    /// <summary>
    /// Triggers, carried props and ignored objects do not block sight.
    /// </summary>
    static readonly int sightMask = ~LayerMask.GetMask("Ignore Raycast", "Carryable", "Trigger");

    /// <summary>
    /// True when nothing blocks the line from the main camera to the point raised by offset.
    /// </summary>
    public static bool CanPlayerSeePos(Vector3 pos, float offset, bool debug)
    {
        Camera cam = Camera.main;
        if (cam == null)
            return false;

        Vector3 target = pos + Vector3.up * offset;
        RaycastHit hit;
        bool blocked = Physics.Linecast(cam.transform.position, target, out hit, sightMask);

        if (debug)
            Debug.DrawLine(cam.transform.position, target, blocked ? Color.red : Color.blue);

        return !blocked;
    }
}
