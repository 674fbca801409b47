/*
 * Spawns the particle prefab at the first contact point when a Ball-tagged object hits hard
 * enough. Only the x,y part of the relative velocity along the contact normal is measured.
 */
using UnityEngine;

public class ParticleTrigger : MonoBehaviour {
	public GameObject particlePrefab;
	public float minTriggerForce = 3.0f;

	public void OnCollisionEnter(Collision collision) {
		if(!collision.gameObject.CompareTag("Ball"))
			return;
		
		if(collision.contacts.Length == 0)
			return;

		Vector3 velocity = collision.relativeVelocity;
		Vector3 normal = collision.contacts[0].normal;
		velocity.z = 0;
		normal.z = 0;

		if(Vector3.Project(velocity, normal.normalized).magnitude < minTriggerForce)
			return;
		
		GameObject particle = Instantiate(particlePrefab) as GameObject;
		particle.transform.position = collision.contacts[0].point;
	}
}
