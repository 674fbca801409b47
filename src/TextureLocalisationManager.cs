/*
 * Singleton that, for each given root, finds every TextureLocalisor beneath it, inactive objects
 * included, and has each one load its sprite for the given language extension.
 */
using UnityEngine;

public class TextureLocalisationManager : MonoBehaviour {
	
	public bool initialised;
	
	public static TextureLocalisationManager sInst;

	void Awake()
	{
		Global.Assert(sInst==null,"Singleton fail. Instance already exists: "+sInst);
		sInst=this;
	}
	
	public void LoadTextures(string languageExtension, GameObject[] rootList)
	{
		foreach(GameObject root in rootList)
		{

			TextureLocalisor[] textureLocalisorArr=root.GetComponentsInChildren<TextureLocalisor>(true);
			foreach(TextureLocalisor textureLocalisor in textureLocalisorArr)
			{
				textureLocalisor.Load(languageExtension);
			}
		}
	}
}
