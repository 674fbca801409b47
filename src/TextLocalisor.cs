using UnityEngine;

[RequireComponent(typeof(TextAccessor))]
public class TextLocalisor : MonoBehaviour {

	public string stringTag;

	public void Set()
	{
		// Overwrites the text on every call. Localization.LocaliseText calls it.
		GetComponent<TextAccessor>().text = Localization.GetText(stringTag);
	}

}
