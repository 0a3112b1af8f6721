/*
 * Places one patrol figure on a PatrolNode, decides when it should move to another node, and keeps
 * its head turned toward the player. Each Update advances a per-node timer. Once a minimum wait
 * passes, CheckMove rolls a chance that grows with each check, and a success sets
 * shouldChangeNodes, which ShouldMoveToNewNode weighs against node visibility and flashlight
 * state. MoveToNode reparents the figure to the new node and resets the timer and the chance. The
 * player queries defer to the current node and are gated by IsMamaOnVisibleNode.
 */
using UnityEngine;

public class Mama : MonoBehaviour
{
	private float minimumNodePatrolTime = 10.0f;
	private float minimumInterestingNodePatrolTime = 5.0f;
	private float flashlightFacingAngle = 30.0f;
	private float flashlightFacingAngleWide = 45.0f;
	private float moveCheckTimer = 3.0f;
	private float moveRandMax = 1.0f;
	private float moveRandIncrease = 0.2f;
	private float quickMamaTimer = 4.0f;
	public PatrolNode currentPatrolNode;
	private float currentNodeTime;
	private float currentMoveCheckTimer;
	private float moveRandMin;
	private float currentMoveRand;
	private bool quickMama;
	/// <summary>
	/// A child named mamaTop under the first child, looked up once in Awake; UpdateHeadFacing
	/// returns early if it is null.
	/// </summary>
	private Transform headTransform;
	private bool shouldChangeNodes;

	private void OnEnable()
	{
		GameConsole.AddCallback("quickmama", QuickMama, "Toggle quick mama mode.");
	}

	private void Awake()
	{
		headTransform = transform.GetChild(0).FindChild("mamaTop");
	}

	public void QuickMama(bool val)
	{
		quickMama = val;
	}

	private void Update()
	{
		UpdateNodeTimer();
		UpdateHeadFacing(headTransform);
	}

	public void ForceMaxNodeTime()
	{
		currentNodeTime = minimumNodePatrolTime;
	}

	public void MoveToNode(PatrolNode node)
	{
		// Moving to the current node, or to null, does nothing, so the timer and chance are not
		// reset.
		if (currentPatrolNode == node || node == null) return;

		currentNodeTime = 0.0f;
		currentPatrolNode = node;
		// moveRandMin has no assignment in this class, so each node's chance restarts at 0.
		currentMoveRand = moveRandMin;

		// A zero local position and rotation under the node put the figure exactly at the node's
		// pose.
		transform.SetParent(currentPatrolNode.transform);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		// Cleared so that a successful roll on the previous node does not carry over.
		shouldChangeNodes = false;
	}

	public void MaxPatrolTime()
	{
		currentNodeTime = minimumNodePatrolTime;
	}

	/// <summary>
	/// The wait is shortened while the manager is on alert or her node is interesting. While she is
	/// seen and the flashlight is near her, she may move even though the node is visible. Seen
	/// without the flashlight, she never moves. Unseen, she moves only once the node has been
	/// invisible long enough.
	/// </summary>
	public bool ShouldMoveToNewNode()
	{
		var timeToMove = minimumNodePatrolTime;
		if (RM.mamaManager.IsOnAlert() || currentPatrolNode.IsInteresting())
		{
			timeToMove = minimumInterestingNodePatrolTime;
		}

		if (currentNodeTime < timeToMove) return false;

		if (currentPatrolNode.IsVisibleToPlayer() && IsFlashlightNearMama())
			return shouldChangeNodes;

		if (currentPatrolNode.IsVisibleToPlayer()) return false;

		if (!currentPatrolNode.HasBeenInvisibleLongEnough()) return false;

		return shouldChangeNodes;
	}

	/// <summary>
	/// She counts as on a visible node only when she has a node and is not inactive, behind a door
	/// or travelling. All the player queries below return false otherwise.
	/// </summary>
	public bool IsMamaOnVisibleNode()
	{
		if (currentPatrolNode == null) return false;

		var state = RM.mamaManager.GetCurrentState();
		if (state == MamaState.INACTIVE || state == MamaState.BEHIND_DOOR || state == MamaState.TRAVEL)
			return false;

		return true;
	}

	public static void UpdateHeadFacing(Transform headRef)
	{
		if (RM.fpsController == null || headRef == null) return;

		// LookAt, then keep only the yaw, so the head turns left and right but never tilts up or
		// down.
		headRef.LookAt(RM.fpsController.transform);
		var euler = headRef.localRotation.eulerAngles;
		headRef.localRotation = Quaternion.Euler(0, euler.y, 0);
	}

	private void UpdateNodeTimer()
	{
		if (!IsMamaOnVisibleNode()) return;

		// Quick mode sets the flag once the figure has spent 4 s on the node, without a roll. Both
		// waits are longer than that, so the timer still reaches 4.
		if (quickMama && currentNodeTime >= quickMamaTimer)
		{
			shouldChangeNodes = true;
		}

		var timeToMove = minimumNodePatrolTime;
		if (currentPatrolNode.IsInteresting())
		{
			timeToMove = minimumInterestingNodePatrolTime;
		}

		// Node time grows only until it reaches the wait, and one roll happens on the frame it
		// crosses. After that a roll happens every moveCheckTimer seconds, 3 by default.
		if (currentNodeTime < timeToMove)
		{
			currentNodeTime += Time.deltaTime;
			if (currentNodeTime >= timeToMove)
			{
				CheckMove();
			}
			return;
		}

		// Once the flag is set, no further rolls happen; it stays set until MoveToNode clears it.
		if (shouldChangeNodes) return;

		currentMoveCheckTimer += Time.deltaTime;
		if (currentMoveCheckTimer >= moveCheckTimer)
		{
			CheckMove();
		}
	}

	private void CheckMove()
	{
		currentMoveCheckTimer = 0.0f;
		// Starting from 0, successive checks give chances of 0.2, 0.4, 0.6, 0.8 and then 1.0,
		// capped at moveRandMax. Since Random.value never exceeds 1, a move is certain by the
		// fifth check.
		currentMoveRand += moveRandIncrease;
		if (currentMoveRand > moveRandMax)
		{
			currentMoveRand = moveRandMax;
		}

		if (Random.value <= currentMoveRand)
		{
			shouldChangeNodes = true;
		}
	}

	public bool IsPlayerClose()
	{
		if (!IsMamaOnVisibleNode()) return false;

		return currentPatrolNode.IsCloseToPlayer();
	}

	public bool IsPlayerWithinStrikingDistance()
	{
		if (!IsMamaOnVisibleNode()) return false;

		return currentPatrolNode.IsWithinStrikingDistance();
	}

	public bool IsPlayerWithinFlashlightOffDistance()
	{
		if (!IsMamaOnVisibleNode()) return false;

		return currentPatrolNode.IsWithinFlashlightOffDistance();
	}

	public bool IsPlayerWithinMamaVisDistance()
	{
		if (!IsMamaOnVisibleNode()) return false;

		return currentPatrolNode.IsWithinMamaVisDistance();
	}

	public bool CanPlayerSeeMama()
	{
		if (!IsMamaOnVisibleNode()) return false;

		return currentPatrolNode.IsVisibleToPlayer();
	}

	public bool CanMamaSeePlayer()
	{
		if (!IsMamaOnVisibleNode()) return false;

		return currentPatrolNode.IsPlayerVisible();
	}

	public bool IsWithinFlashlightFOV()
	{
		if (!IsMamaOnVisibleNode()) return false;

		return currentPatrolNode.IsWithinPlayerFacingAngle(flashlightFacingAngle);
	}

	public bool IsPlayerWithinWideFlashlightFOV()
	{
		if (!IsMamaOnVisibleNode()) return false;

		return currentPatrolNode.IsWithinPlayerFacingAngle(flashlightFacingAngleWide);
	}

	public bool IsFlashlightOnMama(bool ignoreFlashlightCharge = false)
	{
		// A shaking flashlight never counts as on her; ignoreFlashlightCharge skips only the glow
		// check.
		if (RM.flashlight.IsShaking()) return false;

		if (!RM.flashlight.IsGlowing() && !ignoreFlashlightCharge) return false;

		// She must also be within the node's flashlight-off distance and within 30 degrees of the
		// camera's forward direction.
		if (!IsPlayerWithinFlashlightOffDistance() || !CanPlayerSeeMama()) return false;

		if (!IsWithinFlashlightFOV()) return false;

		return true;
	}

	/// <summary>
	/// This is a looser test than IsFlashlightOnMama: there is no angle check, and it uses the
	/// node's larger visibility distance.
	/// </summary>
	public bool IsFlashlightNearMama()
	{
		if (!RM.flashlight.IsGlowing() || RM.flashlight.IsShaking()) return false;

		if (!IsPlayerWithinMamaVisDistance() || !CanPlayerSeeMama()) return false;

		return true;
	}
}
