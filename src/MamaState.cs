/*
 * Defines the five MamaState values, from INACTIVE to BEHIND_DOOR, as a plain enum.
 */
using UnityEngine;
using UnityEngine.Assertions;

public enum MamaState
{
    INACTIVE,
    PATROL,
    TRAVEL,
    ATTACK,
    BEHIND_DOOR
}
