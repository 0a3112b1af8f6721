/*
 * Declares six emotion values and four chatter states as plain enums.
 */
using UnityEngine;

public enum TattletailEmotion
{
    HAPPY,
    SCARED,
    SCREAMING,
    HUNGRY,
    DIRTY,
    LOW_BATTERY
}

public enum TattletailChatterState
{
    STANDARD,
    SLEEPY,
    SINGING,
    LOCKED,
}
