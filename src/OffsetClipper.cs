/*
 * Each frame shows the target objects only while this object's x lies within xOffsetLimit of the
 * reference point's x.
 */
using UnityEngine;

public class OffsetClipper : MonoBehaviour {

	public GameObject referencePoint;
	public GameObject[] targetObjects;

	public float xOffsetLimit;

	// Update is called once per frame
	void Update () 
	{
		foreach (GameObject go in targetObjects)
		{
			go.SetActive(Mathf.Abs(transform.position.x - referencePoint.transform.position.x) < xOffsetLimit);
		}
	}
}
