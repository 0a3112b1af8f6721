/*
 * In Awake, moves this object's children around by swapping each child's position and rotation
 * with those of a randomly chosen sibling. This is skipped when cheatMode is set while running in
 * the editor.
 */
using UnityEngine;

public class RandomizeChildren : MonoBehaviour
{
    public bool cheatMode;

    void Awake ()
    {
        if (cheatMode && Application.isEditor)
            return;

        Swap();
    }

    void Swap()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // The int overload of Random.Range excludes its upper bound, so randI lies in 0 to
            // childCount - 1 and may equal i.
            int randI = Mathf.RoundToInt(Random.Range(0, transform.childCount));

            Vector3 cachedP = transform.GetChild(randI).position;
            Quaternion cachedQ = transform.GetChild(randI).rotation;

            transform.GetChild(randI).position = transform.GetChild(i).position;
            transform.GetChild(randI).rotation = transform.GetChild(i).rotation;

            transform.GetChild(i).position = cachedP;
            transform.GetChild(i).rotation = cachedQ;
        }
    }
}
