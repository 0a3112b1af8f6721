/*
 * Component whose Update method is empty, so it does nothing each frame.
 */
using UnityEngine;

public class SteamworksTest : MonoBehaviour
{
    private void Update() {
    }
}
