using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Snaps a ScrollRect to evenly spaced pages once drag inertia drops below inertiaCutoffMagnitude.
/// OnDrag and OnDragEnd must be wired to the drag events.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSnap : MonoBehaviour
{
	private float[] points;

	[Tooltip("Set this to auto fill the screens count")]
	public GridLayoutGroup gridReference;

	[Tooltip("How quickly the GUI snaps to each panel")]
	public float snapSpeed;

	public float inertiaCutoffMagnitude;

	private float stepSize;
	private ScrollRect scroll;
	private bool LerpH;
	private float targetH;
	private bool LerpV;
	private float targetV;
	public int index;
	private int dragStartNearest;
	private bool dragFinishing;

	public bool initialiseOnStart;

	[Tooltip("how many screens or pages are there within the content (steps)")]
	public int screens = 1;

	[Tooltip("Snap horizontally")]
	public bool snapInH = true;

	[Tooltip("Snap vertically")]
	public bool snapInV = true;

	private bool dragInit = true;

	public void Start()
	{
        scroll = gameObject.GetComponent<ScrollRect>();
        scroll.inertia = true;

		if (initialiseOnStart)
		{
			Init();
		}
	}

	public void Init()
	{
		if (gridReference != null)
		{
			screens = gridReference.transform.childCount;
		}

		if (screens > 0)
		{
			// Setup the step size and the target points
			points = new float[screens];
			// Points run from 0 to 1 inclusive. For example, 5 screens give 0, 0.25, 0.5, 0.75 and
			// 1, and a single screen gives just 0.
			stepSize = screens > 1 ? 1.0f / (screens - 1) : 0;
			for (int i = 0; i < screens; ++i)
			{
				points[i] = i * stepSize;
			}
		}
		else
		{
			// With no screens, a single point at 0 keeps the clamp and the nearest-page search in
			// range.
			points = new float[1];
			points[0] = 0;
		}
	}

	void Update()
	{
		if (dragFinishing)
		{
			//could have been released with inertia, can test to see if it's completed the move ?
			if (scroll.velocity.sqrMagnitude < inertiaCutoffMagnitude * inertiaCutoffMagnitude)
			{
				dragFinishing = false;
				DragEnd();
			}
		}
		else
		{
			// If we are currently lerping then move to the next position
			if (LerpH)
			{
				// Moving a fixed fraction each frame eases out, and Approximately ends the move
				// once it is close enough.
				scroll.horizontalNormalizedPosition = Mathf.Lerp(scroll.horizontalNormalizedPosition, targetH, snapSpeed * Time.deltaTime);

				if (Mathf.Approximately(scroll.horizontalNormalizedPosition, targetH))
				{
					LerpH = false;
				}
			}

			if (LerpV)
			{
				scroll.verticalNormalizedPosition = Mathf.Lerp(scroll.verticalNormalizedPosition, targetV, snapSpeed * Time.deltaTime);

				if (Mathf.Approximately(scroll.verticalNormalizedPosition, targetV))
				{
					LerpV = false;
				}
			}
		}
	}

	public void OnDragEnd()
	{
		dragFinishing = true;
	}

	public float GetIndex()
	{
		// Returns a fractional page. Position 0.5 with 5 children gives 2.0. This needs
		// gridReference.
		return (scroll.horizontalNormalizedPosition * (gridReference.transform.childCount - 1));
	}

	private void DragEnd()
	{
		// The nearest page comes from the horizontal position, or from the vertical one when the
		// rect scrolls only vertically.
		int target = FindNearest(scroll.horizontal ? scroll.horizontalNormalizedPosition : scroll.verticalNormalizedPosition, points);

		DragEnd(target);
	}

private void DragEnd(int target)
{
	// The clamp keeps SetIndex in range for any value passed in.
	target = Mathf.Clamp(target, 0, points.Length - 1);

		// Set the index to the one chosen by the user.
		if (scroll.horizontal)
		{
			if (snapInH)
			{
				// A position at or past either end starts no snap, unless the page changes.
				if (scroll.horizontalNormalizedPosition > 0 && scroll.horizontalNormalizedPosition < 1 || target != index)
				{
				targetH = points[target];
				LerpH = true;
			}
			}
		}

		if (scroll.vertical)
		{
			if (snapInV)
			{
				if (scroll.verticalNormalizedPosition > 0 && scroll.verticalNormalizedPosition < 1 || target != index)
				{
				targetV = points[target];
				LerpV = true;
			}
			}
		}

		index = target;
	// The next OnDrag records a fresh starting page.
	dragInit = true;
	}

	public void SetIndex(int newIndex)
	{
		DragEnd(newIndex);
	}

	public void OnDrag()
	{
		if (dragInit)
		{
			dragStartNearest = FindNearest(scroll.horizontalNormalizedPosition, points);
			dragInit = false;
		}

		// Dragging cancels any snap in progress, so it does not fight the pointer.
		LerpH = false;
		LerpV = false;
    }

    int FindNearest(float f, float[] array)
	{
		float distance = Mathf.Infinity;
		int output = 0;

		for (int index = 0; index < array.Length; index++)
		{
			// Strict less-than keeps the lower index on a tie.
			if (Mathf.Abs(array[index] - f) < distance)
			{
				distance = Mathf.Abs(array[index] - f);
				output = index;
			}
		}

		return output;
	}
}
