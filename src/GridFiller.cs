/*
 * FillGrid creates one GridElement under this transform for each ItemData, in array order. It
 * gives each element's name and description snap trackers that array index. UpdateGrid redraws
 * every child from its stored ItemData, which expects every child to carry a GridElement.
 */
using UnityEngine;

public class GridFiller : MonoBehaviour
{
	public GameObject elementPrefab;

	public void FillGrid(ItemData[] elements)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			GameObject go = GameObject.Instantiate(elementPrefab) as GameObject;
			// Resets the local position and scale after parenting, so the new element is not
			// offset or scaled by the parent's transform.
			go.transform.SetParent(this.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			go.GetComponent<GridElement>().Fill(elements[i]);

			// The snap tracker on the name or description, where one is present, gets the item's
			// position in the array.
			if ( go.GetComponent<GridElement>().name != null && go.GetComponent<GridElement>().name.gameObject.GetComponent<ScrollRectSnapTracker>() != null )
				go.GetComponent<GridElement>().name.gameObject.GetComponent<ScrollRectSnapTracker>().itemIndex = i;

			if ( go.GetComponent<GridElement>().description != null && go.GetComponent<GridElement>().description.gameObject.GetComponent<ScrollRectSnapTracker>() != null )
				go.GetComponent<GridElement>().description.gameObject.GetComponent<ScrollRectSnapTracker>().itemIndex = i;
		}
	}

	public void UpdateGrid()
	{
		// Redraws each child from the ItemData it already holds, for example after an item's
		// bought flag changes.
		for ( int i=0; i < gameObject.transform.childCount; i++ ) {
			gameObject.transform.GetChild( i ).GetComponent<GridElement>().UpdateElement();
		}
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
}
