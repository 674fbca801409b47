/*
 * Shows one shop item in a grid cell: its image, its localized name and description, and a cost
 * indicator. UpdateElement decides whether the item can still be bought, and Clicked starts the
 * purchase for unbought items.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridElement : MonoBehaviour
{
	public ImageLoader image;
	public TextAccessor name;
	public TextAccessor description;
	public PrefabInstantiator cost;

	public ItemData itemData;

	public void Fill(ItemData newItemData)
	{
		itemData = newItemData;

		UpdateElement();
	}

	public void UpdateElement()
	{
		if (image != null)
			image.SetImage(itemData.imageName);

		if (name != null)
			name.text = Localization.GetText( itemData.itemName );

		if (description != null)
			description.text = Localization.GetText( itemData.itemDescription );

		if ( cost != null ) {
			// The cost badge is hidden once the item is bought.
			cost.obj.SetActive( !itemData.bought );
			cost.obj.GetComponent<CostIndicator>().Set( itemData.cost, itemData.bought );
		}

		// The button is clickable only for unbought items that cost more than 0, so an item with
		// cost 0 stays disabled.
		GetComponent<Button>().interactable = !itemData.bought && ( itemData.cost > 0 );
	}

	// Used by the menu button to buy the thing
	public void Clicked() {
		if ( !itemData.bought )
			PurchaseManager.sInst.StartItemPurchase( this );
	}
}
