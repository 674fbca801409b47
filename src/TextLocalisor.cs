using UnityEngine;

[RequireComponent(typeof(TextAccessor))]
public class TextLocalisor : MonoBehaviour {

	public string stringTag;

	public void Set()
	{
		// Overwrites the text on every call. Nothing calls this automatically.
		GetComponent<TextAccessor>().text = Localization.GetText(stringTag);
	}

}
