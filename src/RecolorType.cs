/*
 * Names four recolor choices: a stored color, yellow, teal, or the original.
 */
using UnityEngine;

public enum RecolorType
{
    STORED_COLOR,
    YELLOW,
    TEAL,
    ORIGINAL
}
