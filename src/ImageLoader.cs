using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a named Texture2D from Resources on this object's RawImage. A name that fails to load is
/// kept, and ImageLoaderManager.RefreshStatuses tries it again.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class ImageLoader : MonoBehaviour
{
	public bool imageLoaded;

	string imageName = string.Empty;

	void Awake()
	{
		Register();
	}

	void OnDestroy()
	{
		ImageLoaderManager.loaders.Remove(this);
	}

	/// <summary>
	/// Can be called before Awake, while the screen holding the image is still inactive.
	/// </summary>
	public void SetImage(string newImageName)
	{
		Register();
		imageName = newImageName;
		Reload();
	}

	/// <summary>
	/// Loads the last name asked for again. Nothing happens before the first SetImage.
	/// </summary>
	public void Reload()
	{
		if (string.IsNullOrEmpty(imageName))
			return;

		RawImage rawImage = GetComponent<RawImage>();
		Global.Assert(rawImage != null, "ImageLoader needs a RawImage: " + name);

		Texture2D texture = Resources.Load(imageName, typeof(Texture2D)) as Texture2D;
		imageLoaded = texture != null && rawImage != null;
		if (imageLoaded)
			rawImage.texture = texture;
		else
			Global.DebugLogWarning("ImageLoader: failed to load " + imageName + " on " + name);
	}

	void Register()
	{
		// A list check rather than a flag, so an instantiated copy registers itself too.
		if (!ImageLoaderManager.loaders.Contains(this))
			ImageLoaderManager.loaders.Add(this);
	}
}
