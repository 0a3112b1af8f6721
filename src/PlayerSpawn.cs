/*
 * Marks a spawn point, giving a position and an orientation that takes its yaw from the transform
 * and its pitch from cameraXRotation. In the editor, it renames itself after spawnID and draws a
 * marker.
 */
using UnityEngine;

public class PlayerSpawn : MonoBehaviour
{
    public string spawnID;
    public bool spawnHereOnLevelStart = false;
    public float cameraXRotation = 0f;

    void OnValidate()
    {
        gameObject.name = "PlayerSpawn_" + spawnID;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public Vector3 GetOrientation()
    {
        // A local rotation of (10, 90, 5) with cameraXRotation 20 gives (20, 90, 0).
        Vector3 orient = transform.localRotation.eulerAngles;
        orient.z = 0f;
        orient.x = cameraXRotation;

        return orient;
    }

    void OnDrawGizmos()
    {
        // Drawing gizmos zeroes the transform's X and Z rotation, so only yaw survives editing.
        Vector3 euler = transform.localRotation.eulerAngles;
        euler.z = 0f;
        euler.x = 0f;
        transform.localRotation = Quaternion.Euler(euler);

        Gizmos.color = Color.blue;
        // Circles are drawn at heights 0, 0.5 and 1, and the ray below shows the facing direction.
        Utils.DrawCircle(transform.position, 0.4f);
        Utils.DrawCircle(transform.position + Vector3.up * 0.5f, 0.4f);
        Utils.DrawCircle(transform.position + Vector3.up * 1f, 0.4f);

        Gizmos.DrawRay(transform.position, transform.forward);
    }
}
