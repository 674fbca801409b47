/*
 * On Start, sets the RawImage uvRect width so the texture keeps its own aspect ratio along the
 * rect, keeping the uv height; e.g. a 400x100 rect with a 64x64 texture gives uvWidth 4.
 */
using UnityEngine;
using UnityEngine.UI;
 
[RequireComponent(typeof(RawImage))]
public class TileRawImage : MonoBehaviour {
 
	public float tileX=0f;
	
	void Start() 
	{
		float textWidth = GetComponent<RawImage>().mainTexture.width;
		float textHeight = GetComponent<RawImage>().mainTexture.height;
		
		float uvWidth = (GetComponent<RawImage>().rectTransform.rect.width / GetComponent<RawImage>().rectTransform.rect.height);
	    uvWidth*= textHeight/textWidth;
				
		GetComponent<RawImage>().uvRect = new Rect(0f,0f,uvWidth,GetComponent<RawImage>().uvRect.height);
	}
	
	
	void Update() 
	{
	
	}
}
