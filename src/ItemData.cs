/*
 * Serializable record of a shop item: names, descriptions, image names, cost, bought flag,
 * discount percentage and playfabID.
 */
using UnityEngine;

[System.Serializable]
public class ItemData
{

	public string prefabName;
	public string itemName, itemDescription, itemLongDescription, imageName, largeImageName;
	public int cost;
	public bool bought;
	public float discountPercentage;
	public string playfabID ;

}
