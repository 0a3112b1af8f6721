/*
 * Carries a sound name, a macro with a flag for using it, and a finish callback.
 */
using UnityEngine;

public struct TalkRequest
{
    public string soundName;
    public bool useSpecificMacro;
    public TattletailAnimator.Macro macro;
    public TattletailAnimator.MacroFinishedCallback talkCallback;
}
