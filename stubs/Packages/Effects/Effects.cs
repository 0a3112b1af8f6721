// Small working replacements for the VHS camera effect (postVHSPro) and the volumetric fog
// (HxVolumetricParticleSystem) packages, which no registry serves. Nothing is drawn; they keep
// the values the game sets.
using UnityEngine;

public class postVHSPro : MonoBehaviour
{
    public float gammaCorection = 1f;
    public bool twitchHOn;
}

public class HxVolumetricParticleSystem : MonoBehaviour
{
    public float DensityStrength = 1f;
}
