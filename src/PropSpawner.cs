/*
 * Places a collectible egg at this object's position in play mode, unless GD reports that egg as
 * already collected. OnEnable calls Setup once per instance. Setup loads four egg materials from
 * Resources and then spawns the prop. The spawned egg gets a random one of those materials and a
 * random yaw, and its Interactable is given this spawner's egg index. In the editor, OnValidate
 * renames the object from the prop type and egg data, and OnDrawGizmos draws a sphere just above
 * each egg spawn point.
 */
using System;
using UnityEngine;
public class PropSpawner : MonoBehaviour
{
	[HideInInspector]
	public int eggIndex;
	public string eggDebugName;
	private const float EGG_HEIGHT = 0.08f;
	private const string PATH_EGG = "Props/Egg";
	private Material[] eggMats;
	private const string PATH_TRAP = "Props/Trap";
	/// <summary>
	/// Set before Setup runs, so disabling and re-enabling the object never spawns a second egg.
	/// </summary>
	private bool spawned;
	public PropType prop;
	private void OnValidate()
	{
		this.DebugSetupName();
	}
	private void OnEnable()
	{
		if (Application.isPlaying && !this.spawned)
		{
			this.spawned = true;
			this.Setup();
		}
	}
	public void DebugSetupName()
	{
		string debugName = "Prop_";
		if (this.prop == PropType.Egg)
		{
			debugName = debugName + "Egg_" + GD.eggs[this.eggIndex].debugName + "_" + this.eggIndex.ToString() + "_" + GD.GetEggName(this.eggIndex);
		}
		else if (this.prop == PropType.Trap)
		{
			debugName += "Trap";
		}
		base.gameObject.name = debugName;
	}
	public void Setup()
	{
		this.eggMats = new Material[]
		{
			Resources.Load<Material>("Props/gifteggPink"),
			Resources.Load<Material>("Props/gifteggYellow"),
			Resources.Load<Material>("Props/gifteggBlue"),
			Resources.Load<Material>("Props/gifteggGreen")
		};
		this.SpawnProp(this.prop);
	}
	private void SpawnProp(PropType type)
	{
		if (type == PropType.Egg && !GD.HasCollectedEgg(this.eggIndex))
		{
			Debug.Log("Spawning: " + GD.GetEggName(this.eggIndex));
			GameObject egg = Utils.CreateObjectFromResources(PATH_EGG, "prop_Egg", base.transform);
			egg.transform.position = base.transform.position;
			Renderer eggRenderer = egg.GetComponentInChildren<Renderer>();
			// Random.Range with int arguments excludes the maximum, so with four materials the
			// index is 0 to 3.
			eggRenderer.material = this.eggMats[UnityEngine.Random.Range(0, this.eggMats.Length)];
			Interactable interactable = egg.GetComponent<Interactable>();
			interactable.eggToCollect = this.eggIndex;
			Vector3 angles = Vector3.zero;
			angles.y = UnityEngine.Random.Range(0f, 360f);
			egg.transform.localRotation = Quaternion.Euler(angles);
		}
	}
	private void OnDrawGizmos()
	{
		if (this.prop == PropType.Egg)
		{
			Gizmos.DrawSphere(base.transform.position + EGG_HEIGHT * Vector3.up, 0.1f);
		}
	}
	public enum PropType
	{
		Egg,
		Trap
	}
}
