using UnityEngine;

/// <summary>
/// A door that swings openAngle degrees about its own up axis when opened.
/// </summary>
public class HouseDoor : MonoBehaviour
{
    public HouseManager.DoorType doorType;
    public float openAngle = 90f;

    Quaternion closedRotation;

    void Awake()
    {
        closedRotation = transform.localRotation;
    }

    public void SetDoor(bool open)
    {
        transform.localRotation = open ? closedRotation * Quaternion.Euler(0f, openAngle, 0f) : closedRotation;
    }
}
