/*
 * Talk forwards the configured sound to RM.tattletail.RequestTalk with the Talk macro.
 */
using UnityEngine;

public class RequestTalk : MonoBehaviour {

    public string sound;

    public void Talk()
    {
        RM.tattletail.RequestTalk(sound, false, TattletailAnimator.Macro.Talk, null, true);
    }
}
