using System;
using Object = UnityEngine.Object;

/// <summary>
/// Saved state of one door; a default instance is closed.
/// </summary>
[Serializable]
public struct DoorData
{
    public HouseManager.DoorType doorType;
    public bool open;
}

/// <summary>
/// Saved state of one light; a default instance is off.
/// </summary>
[Serializable]
public struct LightData
{
    public HouseManager.LightType lightType;
    public bool on;
}
