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
	private bool spawned;
	public PropSpawner.PropType prop;
	private void OnValidate()
	{
		this.DebugSetupName();
	}
	private void OnEnable()
	{
		// The spawned flag makes re-enabling the object never create a second prop.
		if (Application.isPlaying && !this.spawned)
		{
			this.spawned = true;
			this.Setup();
		}
	}
	public void DebugSetupName()
	{
		string text = "Prop_";
		if (this.prop == PropSpawner.PropType.Egg)
		{
			// Indexes GD.eggs directly, so eggIndex must be within the egg table even in the
			// editor.
			text = text + "Egg_" + GD.eggs[this.eggIndex].debugName + "_" + this.eggIndex.ToString() + "_" + GD.GetEggName(this.eggIndex);
		}
		else if (this.prop == PropSpawner.PropType.Trap)
		{
			text += "Trap";
		}
		base.gameObject.name = text;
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
	private void SpawnProp(PropSpawner.PropType type)
	{
		// Collected eggs are not spawned again, and traps spawn nothing here.
		if (type == PropSpawner.PropType.Egg && !GD.HasCollectedEgg(this.eggIndex))
		{
			Debug.Log("Spawning: " + GD.GetEggName(this.eggIndex));
			GameObject gameObject = Utils.CreateObjectFromResources("Props/Egg", "prop_Egg", base.transform);
			gameObject.transform.position = base.transform.position;
			Renderer componentInChildren = gameObject.GetComponentInChildren<Renderer>();
			componentInChildren.material = this.eggMats[UnityEngine.Random.Range(0, this.eggMats.Length)];
			Interactable component = gameObject.GetComponent<Interactable>();
			component.eggToCollect = this.eggIndex;
			Vector3 zero = Vector3.zero;
			zero.y = UnityEngine.Random.Range(0f, 360f);
			gameObject.transform.localRotation = Quaternion.Euler(zero);
		}
	}
	private void OnDrawGizmos()
	{
		if (this.prop == PropSpawner.PropType.Egg)
		{
			// The gizmo is raised by EGG_HEIGHT so it sits where an egg would rest.
			Gizmos.DrawSphere(base.transform.position + 0.08f * Vector3.up, 0.1f);
		}
	}
	public enum PropType
	{
		Egg,
		Trap
	}
}
