using UnityEngine;

/// <summary>
/// Shared helpers and switches used by most scripts: asserts and logging, rig and animator lookups,
/// the OnGUI scale for the debug menus and the debug key.
/// </summary>
public static class Global
{
	/// <summary>
	/// The OnGUI debug menus are laid out for a screen this many pixels wide.
	/// </summary>
	public const float GUI_LAYOUT_WIDTH = 640.0f;
	/// <summary>
	/// Pressing this key turns debugMode on or off.
	/// </summary>
	public const KeyCode DEBUG_KEY = KeyCode.F1;

	/// <summary>
	/// Shows the OnGUI debug menu.
	/// </summary>
	public static bool debugMode = false;
	/// <summary>
	/// DebugLog writes only while this is on. Warnings and errors always write.
	/// </summary>
	public static bool debugLogging = false;
	public static bool demoBuild = false;

	static Matrix4x4 savedGUIMatrix = Matrix4x4.identity;

	/// <summary>
	/// Logs an error when the condition is false. It never throws, so the caller goes on.
	/// </summary>
	public static void Assert(bool condition, string message)
	{
		if (!condition)
			Debug.LogError("ASSERT: " + message);
	}

	public static void DebugLog(string message)
	{
		if (debugLogging)
			Debug.Log(message);
	}

	public static void DebugLogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public static void DebugLogError(string message)
	{
		Debug.LogError(message);
	}

	/// <summary>
	/// True when the animator has a parameter of that name. A null animator has none.
	/// </summary>
	public static bool AnimatorHasParameter(Animator animator, string paramName)
	{
		if (animator == null)
			return false;

		foreach (AnimatorControllerParameter param in animator.parameters)
		{
			if (param.name == paramName)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Depth first: each child is searched through before its next sibling. The root itself is not
	/// matched. Null when no descendant has the name.
	/// </summary>
	public static Transform FindChildRecursively(Transform root, string childName)
	{
		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);
			if (child.name == childName)
				return child;

			Transform found = FindChildRecursively(child, childName);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// Scales OnGUI drawing so a layout 640 wide fills the screen width. Pair each call with
	/// OnGUIScaleEnd, which puts back the matrix in use before it.
	/// </summary>
	public static void OnGUIScale()
	{
		savedGUIMatrix = GUI.matrix;
		float scale = Screen.width / GUI_LAYOUT_WIDTH;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1.0f));
	}

	public static void OnGUIScaleEnd()
	{
		GUI.matrix = savedGUIMatrix;
	}

	/// <summary>
	/// Called every frame; the debug key toggles debugMode.
	/// </summary>
	public static void DebugKeys()
	{
		if (Input.GetKeyDown(DEBUG_KEY))
		{
			debugMode = !debugMode;
			DebugLog("Debug mode: " + debugMode);
		}
	}

	/// <summary>
	/// One element picked at random, or an empty string when there are none.
	/// </summary>
	public static string GetRandomString(string[] strings)
	{
		if (strings == null || strings.Length == 0)
			return string.Empty;

		return strings[UnityEngine.Random.Range(0, strings.Length)];
	}
}
