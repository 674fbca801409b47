/*
 * Forwards drag and drag-end events to the ScrollRectSnap on this object's grandparent transform.
 */
using UnityEngine;

public class ItemSliderHelper : MonoBehaviour {

	public void OnDrag(){

		this.transform.parent.parent.GetComponent<ScrollRectSnap>().OnDrag();
	}

	public void OnDragEnd(){

		this.transform.parent.parent.GetComponent<ScrollRectSnap>().OnDragEnd();
	}
}
