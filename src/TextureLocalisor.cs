/*
 * Replaces the sprite of this object's UI Image with the Resources sprite named assetName plus the
 * extension, e.g. "logo" with "_fr" loads "logo_fr"; with no Image it only sets loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextureLocalisor : MonoBehaviour 
{
	public string assetName;

	bool loaded;

	Image imageTexture;

	public void Load(string languageNameExtension)
	{

		imageTexture = GetComponent<Image>();
		if(imageTexture)
		{

			Global.DebugLog("Loading (UI): "+assetName);
			imageTexture.sprite=Resources.Load<Sprite>(assetName + languageNameExtension);
			Global.Assert(imageTexture.sprite!=null,"Failed to load texture ("+assetName+") to: "+name);
		}

		loaded=true;
	}

}
