/*
 * Each LateUpdate places this capsule's rigidbody at the midpoint of the two roots, flattened to
 * z=0, and turns it about z to lie along the line between them.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class CapsuleFollower : MonoBehaviour
{
	public GameObject[] roots = new GameObject[2];

	void Start ()
	{
	}

	void LateUpdate ()
	{
			Vector3 deltaPos = roots[1].transform.position - roots[0].transform.position;
			deltaPos.z = 0;
		//lame way of getting the capsule to rotate to the angle I want:
		Quaternion toRot = Quaternion.Euler(0, 0, (Mathf.Atan2(deltaPos.y, deltaPos.x) * Mathf.Rad2Deg) + 90);

		Vector3 moveTo = roots[0].transform.position;
		// Adding half the offset to roots[0] gives the midpoint, e.g. roots at (0,0) and (4,2) put
		// the capsule at (2,1).
		moveTo.x += (deltaPos.x * 0.5f);
		moveTo.y += (deltaPos.y * 0.5f);
		moveTo.z = 0;
		GetComponent<Rigidbody>().MovePosition(moveTo);
		GetComponent<Rigidbody>().MoveRotation(toRot);

	}
}
