/*
 * Declares two empty MonoBehaviour types; the audio utility uses EmptyMonobehaviour only to host
 * its coroutine.
 */
using UnityEngine;

public class EmptyMonobehaviour : MonoBehaviour
{
}

public class TorvaBexEaseHelper : MonoBehaviour
{
}
