using UnityEngine;

/// <summary>
/// On an orthographic camera: keeps the same horizontal view on any screen shape, so a narrower
/// screen sees more above and below rather than less at the sides.
/// </summary>
[RequireComponent(typeof(Camera))]
public class AspectHorizontalLock : MonoBehaviour
{
	/// <summary>
	/// Size is half the view's width in world units. A 16:9 screen with size 8 gets an
	/// orthographic size of 4.5; a 4:3 one gets 6.
	/// </summary>
	public void SetSize(float size)
	{
		Global.Assert(Screen.height > 0, "AspectHorizontalLock: no screen height");
		float aspect = (float)Screen.width / Mathf.Max(1, Screen.height);
		GetComponent<Camera>().orthographicSize = size / aspect;
	}
}
