using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every ImageLoader, so images that failed to load can be tried again.
/// </summary>
public class ImageLoaderManager : MonoBehaviour
{
	public static ImageLoaderManager sInst;

	/// <summary>
	/// Static so loaders can register from their own Awake, whichever Awake runs first.
	/// </summary>
	public static List<ImageLoader> loaders = new List<ImageLoader>();

	void Awake()
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	/// <summary>
	/// Applies again each image that has been asked for but is not loaded yet.
	/// </summary>
	public void RefreshStatuses()
	{
		// Loaders destroyed by a scene change are dropped first.
		loaders.RemoveAll(loader => loader == null);

		foreach (ImageLoader loader in loaders)
		{
			if (!loader.imageLoaded)
				loader.Reload();
		}
	}
}
