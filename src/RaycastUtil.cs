/*
 * Looks up the Ignore Raycast layer's index once, when the class initializes.
 */
using UnityEngine;

public static class RaycastUtil
{
    public static readonly int ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
}
