/*
 * Pairs a door or light type with an open or on flag in two serializable structs, and sets doors
 * and lights by type. Each call finds every HouseLight or HouseDoor in the scene and passes the
 * flag to each one whose type matches. Several objects can share a type, and if none match,
 * nothing happens.
 */
using System;
using Object = UnityEngine.Object;

[Serializable]
public struct DoorData
{
    public HouseManager.DoorType doorType;
    public bool open;
}

[Serializable]
public struct LightData
{
    public HouseManager.LightType lightType;
    public bool on;
}

/// <summary>
/// Switches the house's lights and doors by their type.
/// </summary>
public class HouseManager : UnityEngine.MonoBehaviour
{
    public enum LightType
    {
        Pentagram,
        BasementMainRoom,
        BasementHallwayToMainRoom,
        BasementSteps,
        KidBedroom,
        Foyer,
        ChristmasTree
    }

    public enum DoorType
    {
        BasementSteps,
        ParentsRoom
    }

    public void SetLight(LightType lightType, bool on)
    {
        // FindObjectsOfType searches the scene on every call, so each SetLight or SetDoor costs a
        // full scan.
        foreach (HouseLight houseLight in Object.FindObjectsOfType<HouseLight>())
        {
            if (houseLight.lightType == lightType)
                houseLight.SetLight(on);
        }
    }

    public void SetDoor(DoorType doorType, bool open)
    {
        foreach (HouseDoor door in Object.FindObjectsOfType<HouseDoor>())
        {
            if (door.doorType == doorType)
                door.SetDoor(open);
        }
    }
}
