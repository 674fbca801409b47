using UnityEngine;

public class Rotator : MonoBehaviour
{
	public Vector3 rotation;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		if (GetComponent<RectTransform>() != null)
		{
			// rotation is in degrees per second per axis. Multiplying on the right turns the
			// object about its own local axes.
			GetComponent<RectTransform>().localRotation = GetComponent<RectTransform>().localRotation * Quaternion.Euler(rotation * Time.deltaTime);
        }
		else
		{
			transform.localRotation = transform.localRotation * Quaternion.Euler(rotation * Time.deltaTime);
		}
	}
}
