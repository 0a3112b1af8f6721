using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PatrolNodeSet : MonoBehaviour {

	public List<PatrolNode> patrolNodes;

	Vector3 labelOffset = new Vector3(0,0.5f,0);

	public void SetPatrolNodes(int startNode)
	{
		// The list is rebuilt first so the manager receives this set with its current children.
		RegisterNodes();
		RM.mamaManager.SetPatrolNodes(this, startNode);
		GameConsole.AddCallback("nodedebugvis", SetDebugVis, "Toggle node debug visibility.");
	}

	void SetDebugVis(bool val)
	{
		for (int i = 0; i < patrolNodes.Count; i++)
		{
			patrolNodes [i].SetDebugVis (val);
		}
	}

	public void RegisterNodes()
	{
		// Clearing first means repeated calls never leave duplicates in the list.
		patrolNodes.Clear ();
		for (int i = 0; i < this.transform.childCount; i++)
		{
			PatrolNode child = this.transform.GetChild (i).GetComponent<PatrolNode> ();
			if (child == null) {
				continue;
			}
			patrolNodes.Add (child);
			// Names use the child index, not the list position, so with children node, non-node,
			// node the names are PatrolNode_1 and PatrolNode_3.
			child.gameObject.name = "PatrolNode_"+(i+1);
		}
	}
}
