/*
 * Extension helpers for single-axis world-position edits and reads on a Transform, FixedJoint
 * removal, and layer assignment to a GameObject and optionally its descendants.
 */
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Transform.position returns a Vector3 copy, so one axis can't be set in place; a new vector
    /// that keeps the other two axes is written back.
    /// </summary>
    public static void SetPositionX(this Transform t, float newX)
    {
        t.position = new Vector3(newX, t.position.y, t.position.z);
    }
    
    public static void SetPositionY(this Transform t, float newY)
    {
        t.position = new Vector3(t.position.x, newY, t.position.z);
    }

    public static void SetPositionZ(this Transform t, float newZ)
    {
        t.position = new Vector3(t.position.x, t.position.y, newZ);
    }

    public static float GetPositionX(this Transform t)
    {
        return t.position.x;
    }
    public static float GetPositionY(this Transform t)
    {
        return t.position.y;
    }
    public static float GetPositionZ(this Transform t)
    {
        return t.position.z;
    }

    public static void DestroyJoint(this FixedJoint j)
    {
        Object.Destroy(j);
    }
    
    /// <summary>
    /// With includeChildren set, the search passes true, so inactive descendants are included, and
    /// the result also holds the parent's own Transform.
    /// </summary>
    public static void SetLayer(this GameObject parent, int layer, bool includeChildren = false)
    {
        parent.layer = layer;
        if (includeChildren)
        {
            foreach (Transform trans in parent.transform.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = layer;
            }
        }
    }
    
}
