using UnityEngine;

/// <summary>
/// Shakes the camera it sits on for a moment. The random offset is taken back off each frame, so
/// other scripts can still move the camera while it shakes, and it ends where it would be unshaken.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public static CameraShake sInst;

	public float duration = 0.4f;
	public float magnitude = 0.25f;

	float timeLeft;
	Vector3 offset;

	void Awake()
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	public void Shake()
	{
		timeLeft = duration;
	}

	void Update()
	{
		transform.localPosition -= offset;
		offset = Vector3.zero;

		if (timeLeft > 0)
		{
			// Unscaled, because the special shot that shakes the camera freezes time while its
			// effect plays.
			timeLeft -= Time.unscaledDeltaTime;
			// The shake fades out over its duration.
			float strength = magnitude * Mathf.Clamp01(timeLeft / duration);
			offset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0.0f);
		}

		transform.localPosition += offset;
	}
}
