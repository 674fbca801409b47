using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads and sets the texture shown by this object's RawImage.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class ImageAccessor : MonoBehaviour
{
	public Texture image
	{
		get { return GetComponent<RawImage>().texture; }
		set { GetComponent<RawImage>().texture = value; }
	}
}
