/*
 * Draws the object's mesh many times per frame as stacked shells, one per layer, with the
 * renderer's shared material and a property block whose fur length, cutoff, gravity and wind grow
 * with the layer's fraction of the stack. Awake caches the mesh, material and block and seeds the
 * wind state. LateUpdate moves the wind, then issues one draw per layer, fetching the mesh and
 * block again if either is missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FurShaderControllerV1 : MonoBehaviour 
{
	public Material FurMaterial;
    [Range(1, 60)]
	public int Layers;
	public float Length;
    public float CutOff;
    [Range(0.001f, 1)]
    public float BaseTextureCutoff;
    [Range(0, 4)]
    public float SelfShadow;
	
    //Wind
    [Range(0, 0.5f)]
    public float WindStrength;
	[Range(0, 1)]
	public float WindPulse;
	[Range(-.5f, 0.5f)]
	public float GravityStrength = 0.0f;
	public float WindSpeed;
	/// <summary>
	/// CurrentWindPos eases toward TargetWindPos, a random point within a sphere of radius
	/// WindStrength or zero.
	/// </summary>
	Vector3 CurrentWindPos, TargetWindPos;
	float WindTime, NextWind;
	
    public Mesh Mesh = null;
    public MaterialPropertyBlock MaterialBlock = null;
    public bool ReceiveShadows = false;
    public UnityEngine.Rendering.ShadowCastingMode CastShadows = UnityEngine.Rendering.ShadowCastingMode.Off;

    public bool SkinnedMesh = false;

    void Awake()
    {
        if (SkinnedMesh)
        {
            Mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        }
        else
        {
            Mesh = GetComponent<MeshFilter>().sharedMesh;
        }
        FurMaterial = GetComponent<Renderer>().sharedMaterial;
        MaterialBlock = new MaterialPropertyBlock();
        GetComponent<Renderer>().GetPropertyBlock(MaterialBlock);
		WindTime = 0;
        // The first wind change comes after half to all of WindPulse seconds.
        NextWind = Random.Range(WindPulse * 0.5f, WindPulse);
		CurrentWindPos = Vector3.zero;
		TargetWindPos = Random.insideUnitSphere * WindStrength;
    }
	
	void Start () 
    {
    }

    void LateUpdate()
    {
        if (Layers < 0)
        {
            Layers = 0;
        }
		
		WindTime += Time.deltaTime;
		if (WindTime > NextWind)
		{
			WindTime = 0;
            // A random interval above half the pulse brings a gust and one below it brings calm,
            // so longer waits carry the gusts.
            NextWind = Random.Range(0, WindPulse);
			if (NextWind > WindPulse * 0.5f)
			{
				TargetWindPos = Random.insideUnitSphere * WindStrength;
            }
			else
			{
				TargetWindPos = Vector3.zero;
			}
		}
		// When deltaTime times WindSpeed reaches 1, the wind jumps straight to the target.
		CurrentWindPos = Vector3.Lerp(CurrentWindPos, TargetWindPos, Time.deltaTime * WindSpeed);
		
		for (int i = 0; i < Layers; i++)
		{
			//Fetch the mesh and property block again if they are missing.
			if (Mesh == null || MaterialBlock == null)
			{
                if (SkinnedMesh)
                {
                    Mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
                }
                else
                {
                    Mesh = GetComponent<MeshFilter>().sharedMesh;
                }
                FurMaterial = GetComponent<Renderer>().sharedMaterial;
                MaterialBlock = new MaterialPropertyBlock();
                GetComponent<Renderer>().GetPropertyBlock(MaterialBlock);
			}
            if (Mesh != null && MaterialBlock != null)
            {
                // The fraction runs from 0 to (Layers-1)/Layers, so with 4 layers it is 0, 0.25,
                // 0.5 and 0.75. The innermost shell has zero length and the outermost never
                // reaches full Length.
                MaterialBlock.SetFloat("_FurLength", Mathf.Lerp(0, Length, (float)i / (float)Layers));
                // Outer layers get a higher cutoff than inner ones.
                MaterialBlock.SetFloat("_CutOff", Mathf.Lerp(CutOff, 1, (float)i / (float)Layers));
                MaterialBlock.SetFloat("_Layer", (float)i / (float)Layers);
                MaterialBlock.SetFloat("_FurShadow", SelfShadow);
                MaterialBlock.SetFloat("_FurBlend", BaseTextureCutoff);
                MaterialBlock.SetFloat("_Gravity", Mathf.Lerp(0, GravityStrength, (float)i / (float)Layers));
				Vector4 windV4 = new Vector4(CurrentWindPos.x, CurrentWindPos.y, CurrentWindPos.z, 1);
                MaterialBlock.SetVector("_Wind", Vector4.Lerp(Vector4.zero, windV4, (float)i / (float)Layers));
                // The draw lasts one frame, so it must be issued on every LateUpdate, and it
                // covers submesh 0 only.
                Graphics.DrawMesh(Mesh, transform.localToWorldMatrix, FurMaterial, 0, null, 0, MaterialBlock, CastShadows, ReceiveShadows);
            }
		}
    }
}
