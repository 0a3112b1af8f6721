// Small working replacement for the SuperTextMesh text-effect package, which no registry serves.
// Nothing is drawn: Rebuild shows the current text, without its tags, and Unread hides it.
using System.Text.RegularExpressions;
using UnityEngine;

public class SuperTextMesh : MonoBehaviour
{
    public enum DrawOrder { LeftToRight, AllAtOnce, OneWordAtATime, Random, RightToLeft }

    public string text = "";
    public float readDelay;
    public DrawOrder drawOrder;
    public string drawAnimName = "Appear";

    /// <summary>The text shown since the last Rebuild, or empty once unread.</summary>
    public string shownText { get; private set; } = "";

    public void Rebuild()
    {
        shownText = Regex.Replace(text, "<[^>]*>", "");
    }

    public void Unread()
    {
        shownText = "";
    }
}
