using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the llama rig. Wears one CostumeSet at a time, each of its items parented to the rig node
/// that the item names.
/// </summary>
public class CostumeManager : MonoBehaviour
{
	public enum eTargetNode
	{
		ETN_HEAD = 0,
		ETN_NECK,
		ETN_BODY,
		ETN_NUM
	}

	/// <summary>
	/// The rig nodes, indexed by eTargetNode.
	/// </summary>
	public Transform[] targetNodes = new Transform[(int)eTargetNode.ETN_NUM];

	CostumeSet wornSet;
	List<CostumeItem> wornItems = new List<CostumeItem>();

	/// <summary>
	/// Takes off and destroys the costume worn now, then puts on each item of the new set. Null
	/// leaves the llama without a costume. Each item keeps its local placement under its node.
	/// </summary>
	public void SetCostume(CostumeSet set)
	{
		if (set == wornSet)
			return;

		foreach (CostumeItem item in wornItems)
		{
			if (item != null)
				Destroy(item.gameObject);
		}
		if (wornSet != null)
			Destroy(wornSet.gameObject);

		wornItems.Clear();
		wornSet = set;

		if (set == null)
			return;

		// The emptied set root goes with the rig, so it is removed along with the llama.
		set.transform.SetParent(transform, false);

		foreach (CostumeItem item in set.items)
		{
			int nodeIdx = (int)item.targetNode;
			Transform node = nodeIdx < targetNodes.Length ? targetNodes[nodeIdx] : null;
			Global.Assert(node != null, "No rig node for costume item " + item.name + ": " + item.targetNode);
			if (node == null)
				continue;

			item.transform.SetParent(node, false);
			wornItems.Add(item);
		}
	}
}
