/*
 * Holds the catalogue arrays of arenas, balls, items and coin packs, and instantiates one level
 * and one ball from Resources. Each loader keeps its instance, so asking for the same name again
 * returns it. A different name destroys the old one first. Awake registers the sInst singleton.
 */
using UnityEngine;

public class SetupManager : MonoBehaviour
{
	public static SetupManager	sInst;
	public ItemData[]			arenasMP;
	public ItemData[]			arenas1P;
	public ItemData[]			balls;
	public ItemData[]			items;
	public CoinPackData[]		coinPacks;

	GameObject					loadedLevel;
	GameObject					loadedBall;
	
	void Awake()
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	public GameObject LoadLevel(string levelName)
	{
		// Instantiate names a copy after its prefab plus "(Clone)", so that suffix is needed to
		// find the level already loaded.
		if (loadedLevel != null && loadedLevel.name == levelName + "(Clone)")
		{
			return loadedLevel;
		}

		GameObject.Destroy(loadedLevel);

		Global.DebugLog("Loading level prefab: " + levelName);
		// The name is resolved under the "Levels/" folder of a Resources directory.
		GameObject prefab = Resources.Load("Levels/" + levelName, typeof(GameObject)) as GameObject;

		Global.Assert(prefab != null, "Failed to find: " + levelName);
		loadedLevel = GameObject.Instantiate(prefab);	
		return loadedLevel;
	}

	public GameObject LoadBall(string ballName)
	{
		if (loadedBall != null && loadedBall.name == ballName)
		{
			return loadedBall;
		}

		GameObject.Destroy(loadedBall);

		Global.DebugLog("Loading ball prefab: " + ballName);
		GameObject prefab = Resources.Load("Balls/" + ballName, typeof(GameObject)) as GameObject;

		Global.Assert(prefab != null, "Failed to find: " + "Balls/" + ballName);
		loadedBall = GameObject.Instantiate(prefab);	
		return loadedBall;
	}

	/// <summary>
	/// Searches balls, then arenasMP, then arenas1P, then items, and returns the first match, so a
	/// duplicate name resolves to the earliest array. Returns null when nothing matches.
	/// </summary>
	public ItemData GetItemData(string itemPrefabName)
	{
		ItemData item;

		item = FindItem(balls, itemPrefabName);
		if (item != null)
			return item;

		item = FindItem(arenasMP, itemPrefabName);
		if (item != null)
			return item;

		item = FindItem(arenas1P, itemPrefabName);
		if (item != null)
			return item;

		item = FindItem(items, itemPrefabName);
		return item;
	}

	/// <summary>
	/// Linear scan; the array and its entries must not be null.
	/// </summary>
	public ItemData FindItem(ItemData[] items, string itemPrefabName)
	{
		for (int idx = 0; idx < items.Length; idx++)
		{
			if (items[idx].prefabName == itemPrefabName)
				return items[idx];
		}
		return null;
	}

	public void BuyItemButton()
	{

	}
}
