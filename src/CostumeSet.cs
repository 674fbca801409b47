using UnityEngine;

/// <summary>
/// The root of a costume prefab (Resources/Items/). Its CostumeItem children are the pieces that
/// CostumeManager puts on the llama.
/// </summary>
public class CostumeSet : MonoBehaviour
{
	/// <summary>
	/// Every CostumeItem under this set, itself included, inactive ones too.
	/// </summary>
	public CostumeItem[] items
	{
		get { return GetComponentsInChildren<CostumeItem>(true); }
	}
}
