using UnityEngine;

/// <summary>
/// A house light that HouseManager and LightsController switch by its type.
/// </summary>
public class HouseLight : MonoBehaviour
{
    public HouseManager.LightType lightType;

    float startIntensity;

    void Awake()
    {
        startIntensity = GetLight().intensity;
    }

    public Light GetLight()
    {
        return GetComponent<Light>();
    }

    /// <summary>
    /// Switches the light; switched on, it is back at the intensity it started with.
    /// </summary>
    public void SetLight(bool on)
    {
        Light light = GetLight();
        light.enabled = on;
        if (on)
            light.intensity = startIntensity;
    }
}
