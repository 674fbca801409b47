/*
 * Sets the x scale from the ImageAccessor texture's aspect ratio, keeping the current y scale.
 */
using UnityEngine;

public class PreserveAspect : MonoBehaviour
{
	public bool lockHeight = true;

	public void PreserveImageAspect()
	{
		if (lockHeight)
		{
			Texture texture = GetComponent<ImageAccessor>().image;
			// Example: a 200×100 texture gives 2, so a height scale of 1.5 yields width 3.
			float a = (float)texture.width / texture.height;
			transform.localScale = new Vector3(transform.localScale.y * a, transform.localScale.y, transform.localScale.z);
		}
		else
		{
			Global.DebugLogError("TODO!");
		}
	}
}
