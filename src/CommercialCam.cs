/*
 * Slides the object along the world x-axis from horizontal input while userControl is set, and
 * otherwise re-enables its Animator.
 */
using UnityEngine;

public class CommercialCam : MonoBehaviour {
    Animator anim;
    public bool userControl = true;
    public float moveSpeed = 1f;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void LateUpdate()
    {
        if (userControl)
        {
            anim.enabled = false;
            // Scaling by deltaTime makes moveSpeed a rate in units per second, independent of
            // frame rate.
            float x = Input.GetAxis("Horizontal") * moveSpeed * Time.deltaTime;
            float y = 0f;
            Debug.Log(x + ", " + y);
            transform.Translate(new Vector3(x, y), Space.World);
        }
        else
        {
            anim.enabled = true;
        }
    }
}
