/*
 * Tracks, each frame, whether one patrol position can be seen by the player and how long it has
 * been out of sight, and answers distance and facing questions about it. Update counts down an
 * interest timer and recomputes isVisible, which needs range, screen and line of sight, and
 * isPlayerVisible, which needs range and line of sight. It then resets invisibleTimer while
 * visible, or grows it up to 100 otherwise. Every distance and angle test measures to a point
 * visObjOff above the node. Debug helpers show a coloured sphere for the node's state and a copy
 * of the figure parented to the node.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatrolNode : MonoBehaviour
{
	public static float GetVisObjOff()
	{
		return visObjOff;
	}

	private static float maxStrikingMamaDist = 5.0f;

	private static float visObjOff = 0.5f;

	private float maxViewDist = 15.0f;
	private float maxValidMamaDist = 4.0f;
	private float mamaFlashlightOffDist = 7.0f;
	private float maxVisMamaDist = 12;
	/// <summary>
	/// Starts at the cap of 100, so a node counts as long unseen from its first frame.
	/// </summary>
	private float invisibleTimer = 100;
	private float invisibleTimerMin = 0.5f;
	/// <summary>
	/// SetAsInteresting keeps the node interesting for 30 s.
	/// </summary>
	private float maxInterestTimer = 30;

	private GameObject debugMama;
	private bool isVisible;
	private bool isPlayerVisible;
	private float currentInterestTimer;

	private bool debugVis;
	private GameObject debugVisObject;
	private Material debugVisibleMaterial;
	private Material debugInvisibleMaterial;
	private Material debugInterestingMaterial;

	private void Awake()
	{
		HideDebugMama();
	}

	private void Update()
	{
		if (currentInterestTimer > 0.0f)
		{
			currentInterestTimer -= Time.deltaTime;
		}

		UpdateVisibility();

		if (isVisible)
		{
			invisibleTimer = 0.0f;
		}
		else
		{
			invisibleTimer += Time.deltaTime;
			if (invisibleTimer > 100.0f)
			{
				invisibleTimer = 100.0f;
			}
		}
	}

	public void SetAsInteresting()
	{
		currentInterestTimer = maxInterestTimer;
	}

	public void SetAsNotInteresting()
	{
		currentInterestTimer = 0.0f;
	}

	public bool IsInteresting()
	{
		return currentInterestTimer > 0.0f;
	}

	public static float GetStrikingDistance()
	{
		return maxStrikingMamaDist;
	}

	public void SetDebugVis(bool newVal)
	{
		debugVis = newVal;
	}

	private void CreateDebugVisObject()
	{
		debugVisObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		// With its collider removed and its layer set to ignore raycasts, the sphere is not hit by
		// rays.
		Destroy(debugVisObject.GetComponent<Collider>());
		debugVisObject.layer = RaycastUtil.ignoreRaycastLayer;
		debugVisObject.transform.position = transform.position + (Vector3.up * visObjOff);
		debugVisObject.transform.SetParent(transform, true);

		debugVisibleMaterial = (Material)Resources.Load("DebugMaterials/DebugVisibleMat");
		debugInvisibleMaterial = (Material)Resources.Load("DebugMaterials/DebugInvisibleMat");
		debugInterestingMaterial = (Material)Resources.Load("DebugMaterials/DebugInterestingMat");
	}

	public bool HasBeenInvisibleLongEnough()
	{
		return invisibleTimer >= invisibleTimerMin;
	}

	private void UpdateDebugVisibility()
	{
		if (debugVis)
		{
			if (debugVisObject == null)
			{
				CreateDebugVisObject();
			}
		}
		else if (debugVisObject != null)
		{
			Destroy(debugVisObject);
			debugVisObject = null;
		}

		// The material is chosen in priority order: interesting first, then seen within the last
		// 0.5 s, then unseen.
		if (!debugVis) return;

		if (IsInteresting())
		{
			debugVisObject.GetComponent<Renderer>().material = debugInterestingMaterial;
		}
		else if (!HasBeenInvisibleLongEnough())
		{
			debugVisObject.GetComponent<Renderer>().material = debugVisibleMaterial;
		}
		else
		{
			debugVisObject.GetComponent<Renderer>().material = debugInvisibleMaterial;
		}
	}

	private bool IsPointVisible(Vector3 point)
	{
		// Viewport coordinates: z at or below 0 means the point is behind the camera, and x and y
		// must lie strictly inside 0 to 1.
		if (point.z <= 0.0f ||
			point.x <= 0.0f || point.x >= 1.0f ||
			point.y <= 0.0f || point.y >= 1.0f)
			return false;

		return true;
	}

	private bool IsNodeVisible(Vector3 targetPos, float size)
	{
		// Tests five points: the centre and ±size along the node's own right and up axes. Any one
		// point on screen counts.
		var right = transform.right * size;
		var up = transform.up * size;

		var cam = Camera.main;
		if (!IsPointVisible(cam.WorldToViewportPoint(targetPos)) &&
			!IsPointVisible(cam.WorldToViewportPoint(targetPos + right)) &&
			!IsPointVisible(cam.WorldToViewportPoint(targetPos - right)) &&
			!IsPointVisible(cam.WorldToViewportPoint(targetPos + up)) &&
			!IsPointVisible(cam.WorldToViewportPoint(targetPos - up)))
			return false;

		return true;
	}

	private bool IsNodeInFOV()
	{
		var cam = Camera.main;

		// Runs the five-point test on the node point and on four points shifted 1 unit along the
		// camera's right and up, giving 25 samples. A node just past the screen edge can therefore
		// still count as in view.
		var newPos = transform.position + (Vector3.up * visObjOff);
		var size = 0.5f;
		var maxBoundDist = 1.0f;

		if (!IsNodeVisible(newPos, size) &&
			!IsNodeVisible(newPos + cam.transform.right * maxBoundDist, size) &&
			!IsNodeVisible(newPos - cam.transform.right * maxBoundDist, size) &&
			!IsNodeVisible(newPos + cam.transform.up * maxBoundDist, size) &&
			!IsNodeVisible(newPos - cam.transform.up * maxBoundDist, size))
		{
			return false;
		}

		return true;
	}

	private bool IsNodeWithinMaxDist()
	{
		return IsNodeWithinDist(maxViewDist);
	}

	private bool IsNodeWithinDist(float maxDist)
	{
		var playerTransform = RM.fpsController.transform;

		var nodePos = transform.position + (Vector3.up * visObjOff);
		var playerDist = Vector3.Distance(playerTransform.position, nodePos);

		// The bound is inclusive: a distance exactly equal to maxDist counts as within.
		if (playerDist > maxDist) return false;

		return true;
	}

	private bool CanPlayerSeeNode()
	{
		return LOSUtil.CanPlayerSeePos(transform.position, visObjOff, debugVis);
	}

	private void UpdateVisibility()
	{
		UpdateVisibilityInternal();
		UpdateDebugVisibility();
	}

	/// <summary>
	/// Each failed check leaves isVisible false and skips the rest, so screen and line-of-sight
	/// tests run only for nodes in range.
	/// </summary>
	private void UpdateIsVisible()
	{
		if (RM.fpsController == null)
		{
			isVisible = false;
			return;
		}

		var cam = Camera.main;
		if (cam == null)
		{
			isVisible = false;
			return;
		}

		if (!IsNodeWithinMaxDist())
		{
			isVisible = false;
			return;
		}

		if (!IsNodeInFOV())
		{
			isVisible = false;
			return;
		}

		if (!CanPlayerSeeNode())
		{
			isVisible = false;
			return;
		}

		isVisible = true;
	}

	/// <summary>
	/// The same checks as UpdateIsVisible without the screen test, so this can be true while the
	/// player faces away.
	/// </summary>
	private void UpdateIsPlayerVisible()
	{
		if (RM.fpsController == null)
		{
			isPlayerVisible = false;
			return;
		}

		var cam = Camera.main;
		if (cam == null)
		{
			isPlayerVisible = false;
			return;
		}

		if (!IsNodeWithinMaxDist())
		{
			isPlayerVisible = false;
			return;
		}

		if (!CanPlayerSeeNode())
		{
			isPlayerVisible = false;
			return;
		}

		isPlayerVisible = true;
	}

	private void UpdateVisibilityInternal()
	{
		UpdateIsVisible();
		UpdateIsPlayerVisible();
	}

	public bool IsWithinPlayerFacingAngle(float facingAngle)
	{
		var playerTransform = Camera.main.transform;

		var nodePos = transform.position + (Vector3.up * visObjOff);
		// Vector3.Angle is unsigned, 0 to 180. A facingAngle of 30 accepts a cone 60 degrees wide
		// around the camera's forward direction.
		var nodeAngle = Vector3.Angle(playerTransform.forward, (nodePos - playerTransform.position));

		if (nodeAngle > facingAngle) return false;

		return true;
	}

	public bool IsVisibleToPlayer()
	{
		// The player counts as seeing the node only while the flashlight glows and is not shaking;
		// invisibleTimer uses isVisible alone.
		return (isVisible && !RM.flashlight.IsShaking() && RM.flashlight.IsGlowing());
	}

	public bool IsPlayerVisible()
	{
		return isPlayerVisible;
	}

	public bool IsCloseToPlayer()
	{
		return IsNodeWithinDist(maxValidMamaDist);
	}

	public bool IsWithinStrikingDistance()
	{
		return IsNodeWithinDist(maxStrikingMamaDist);
	}

	public bool IsWithinFlashlightOffDistance()
	{
		return IsNodeWithinDist(mamaFlashlightOffDist);
	}

	public bool IsWithinMamaVisDistance()
	{
		return IsNodeWithinDist(maxVisMamaDist);
	}

	public bool DebugMamaVisible()
	{
		return (debugMama != null);
	}

	public void ShowDebugMama()
	{
		// HideDebugMama removes any earlier copy and every other child of the node before a new
		// copy is made.
		HideDebugMama();

		if (DebugMamaVisible()) return;

		// The copy registers itself as the model manager on waking, so the one before is put back.
		var previousModelManager = RM.modelManager;
		var modelManagerObject = (GameObject)Instantiate(Resources.Load("Managers/ModelManager"));
		// The model is copied from the temporary manager's mamaModel, and the manager object is
		// destroyed right after.
		debugMama = Instantiate(modelManagerObject.GetComponent<ModelManager>().mamaModel);
		debugMama.transform.SetParent(transform);
		debugMama.transform.localPosition = Vector3.zero;
		debugMama.transform.localRotation = Quaternion.identity;
		DestroyImmediate(modelManagerObject);
		RM.modelManager = previousModelManager;
	}

	public void HideDebugMama()
	{
		if (debugMama != null)
		{
			// Destroy cannot be used outside play mode, so DestroyImmediate is used there.
			if (!Application.isPlaying)
				DestroyImmediate(debugMama);
			else
				Destroy(debugMama);
			debugMama = null;
		}

		if (transform.childCount > 0)
		{
			// Children are copied to a list first, because DestroyImmediate would change the
			// transform's children while they are being enumerated.
			var listCopy = new List<GameObject>();
			foreach (Transform child in transform)
			{
				listCopy.Add(child.gameObject);
			}

			if (!Application.isPlaying)
			{
				listCopy.ForEach(child =>
				{
					DestroyImmediate(child);
				});
			}
			else
			{
				listCopy.ForEach(child =>
				{
					Destroy(child);
				});
			}
		}
	}
}
