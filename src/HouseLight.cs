using UnityEngine;

/// <summary>
/// A house light that HouseManager and LightsController switch by its type.
/// </summary>
public class HouseLight : MonoBehaviour
{
    public HouseManager.LightType lightType;

    public Light GetLight()
    {
        return GetComponent<Light>();
    }
}
