/*
 * Places a UI arc spanning angleRange either side of a given angle at a world point's screen
 * position, then sweeps an arrow back and forth across it, exposing the current aim in arrowAngle.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargeterController : MonoBehaviour
{
	public GameObject baseRange;
	public GameObject arrow;
	public GameObject canvas;

	float rootAngle;
	public float angleRange;
	public float arrowMoveTime;

	public float arrowAngle;
	float animTime;
	
	void Start()
	{
		gameObject.SetActive(false);
	}

	public void StartAngle(float angle, Vector3 pos)
	{
		rootAngle = angle;
		Global.DebugLog("Root Angle: " + rootAngle);

		Vector2 pagePos = Vector2.zero;
		Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(
			canvas.GetComponent<RectTransform>(),
			screenPos,
			null,
			out pagePos);
		GetComponent<RectTransform>().anchoredPosition = pagePos;
		
		// Aligning the object with the arc's upper edge lets the arrow's local rotation run from 0
		// down to -2*angleRange.
		GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, rootAngle + angleRange);

		baseRange.GetComponent<Image>().fillAmount = angleRange * 2f / 360f;

		gameObject.SetActive(true);
		animTime = 0;
		UpdateArrow();
	}

	void Update()
	{
		// Unscaled time keeps the sweep moving even when the time scale is zero.
		animTime += Time.unscaledDeltaTime;

		UpdateArrow();
	}

	void UpdateArrow()
	{
		arrowAngle = rootAngle - angleRange;
		
		// normalRot cycles through [0,2), so rot rises 0→2*angleRange then falls back; e.g.
		// angleRange 30, arrowMoveTime 1, animTime 1.5 gives rot 30.
		float normalRot = (animTime % (arrowMoveTime * 2)) / arrowMoveTime;

		float rot;
		if (normalRot < 1) rot = normalRot * (angleRange * 2);
		else rot = angleRange * 4 - normalRot * (angleRange * 2);

		// Net result is rootAngle + angleRange - rot, the arrow's on-screen angle; the example
		// above yields rootAngle.
		arrowAngle += angleRange * 2 - rot;

		arrow.transform.localRotation = Quaternion.Euler(0, 0, -rot);
	}
}
