using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads and sets this object's opacity: through its CanvasGroup when it has one, so the whole
/// group fades, otherwise through the alpha of its Graphic's color.
/// </summary>
public class AlphaAccessor : MonoBehaviour
{
	private CanvasGroup canvasGroup;
	private Graphic graphic;

	bool initialised;

	public float alpha
	{
		get
		{
			// Properties call Awake if it has not run yet, so other scripts can use this in their
			// own Awake or on an inactive object.
			if (!initialised) Awake();
			if (canvasGroup != null) return canvasGroup.alpha;
			if (graphic != null) return graphic.color.a;
			return 1.0f;
		}
		set
		{
			if (!initialised) Awake();
			if (canvasGroup != null)
			{
				canvasGroup.alpha = value;
			}
			else if (graphic != null)
			{
				Color color = graphic.color;
				color.a = value;
				graphic.color = color;
			}
		}
	}

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		graphic = GetComponent<Graphic>();

		if (canvasGroup == null && graphic == null)
			Global.DebugLogError("AlphaAccessor: No CanvasGroup or Graphic on: " + gameObject.name);

		initialised = true;
	}
}
