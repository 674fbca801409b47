/*
 * Drives a llama's neck from drags. ProcessFinger, fed by GameManagerNecker, turns drag deltas
 * into a target head position kept within neckLength of the root node and tilts the head, and
 * LateUpdate moves the head rigidbody there. Update reads the directions between the physics neck
 * parts and rotates the matching model neck bones about z from their rest angles, building debug
 * text along the way.
 */
using UnityEngine;
using System.Collections.Generic;

public class LlamaNeck : MonoBehaviour
{
	public GameObject[] neckParts;
	public GameObject[] modelNeckParts;

	public GameObject rootPosOnRig;
	public GameObject headPosOnRig;

	public GameObject rootNodePhysics;
	public GameObject headNodePhysics;
	
	public int playerNo;

	public float neckLength = 2;
	public float dragScale;


	Vector3[] rootNeckAngles;

	Vector3 targetHeadPos;
	
	string debugText = "";




	List<Vector3> gizmoLines = new List<Vector3>();
	
	// Use this for initialization
	void Start () 
	{
		rootNodePhysics.transform.position = rootPosOnRig.transform.position;
		targetHeadPos = headPosOnRig.transform.position;

		// Rest local Euler angles of each model neck bone; Update adds the computed angle to these
		// so the rest pose is kept.
		rootNeckAngles = new Vector3[modelNeckParts.Length];

		for (int i = 0; i < modelNeckParts.Length; i++)
		{
			rootNeckAngles[i] = modelNeckParts[i].transform.localRotation.eulerAngles;
		}
	}
	
	void Update () 
	{
		debugText = "";

		for (int i = 0; i < neckParts.Length; i++)
		{
			debugText += " " + neckParts[i].transform.rotation.eulerAngles + ",";
		}
		
		this.debugText += "\n";
		
		// neckParts, modelNeckParts and rootNeckAngles share index j, so the model arrays need at
		// least as many entries as neckParts.
		for (int j = 0; j < neckParts.Length; j++)
		{

			Vector3 dir = Vector3.zero;

			Vector3 targ;
			
			if (j < neckParts.Length - 1)
			{
				// Difference between consecutive parts' local down vectors; the last part uses the
				// head node instead.
				targ = (neckParts[j+1].transform.localRotation * Vector3.down - neckParts[j].transform.localRotation * Vector3.down);
			}
			else
			{
				targ = (headNodePhysics.transform.localRotation * Vector3.down - neckParts[j].transform.localRotation * Vector3.down);
			}

			Debug.DrawLine(neckParts[j].transform.position, neckParts[j].transform.position + targ, Color.red);

			dir = Quaternion.LookRotation(targ).eulerAngles;
			this.debugText += " " + dir + " |";
			
			// Only the y of the look rotation is used, added to the rest z angle.
			Quaternion newRot = Quaternion.Euler(this.rootNeckAngles[j].x, this.rootNeckAngles[j].y, dir.y + this.rootNeckAngles[j].z);
			modelNeckParts[j].transform.localRotation = newRot;
		}
		
		this.debugText += "\n";
		
		for (int i = 0; i < neckParts.Length; i++)
		{
			this.debugText += " " + rootNeckAngles[i] + ",";
		}
	}
	
	
	public void ProcessFinger(TouchPhase tPhase, Vector2 tPos, Vector2 tDelta, int fingerIndex)
	{
		// Dividing by Screen.height makes drags resolution-independent: a drag of half the screen
		// height becomes 0.5 before dragScale.
		tPos /= Screen.height;
		tDelta /= Screen.height;

		if (tPhase == TouchPhase.Began)
		{
			this.downPos = tPos;
		}
		else if (tPhase == TouchPhase.Moved)
		{
			Vector3 pos = headNodePhysics.transform.position;
			pos.x += tDelta.x * dragScale;
			pos.y += tDelta.y * dragScale;

			Vector3 diff = pos - rootNodePhysics.transform.position;
			diff.z = 0;
			// e.g. neckLength 2 and a diff of (3,4), length 5, pulls the target to root plus
			// (1.2,1.6).
			if (diff.magnitude > neckLength)
			{
				Vector3 diffN = diff.normalized;
				diffN *= neckLength;
				pos.x = rootNodePhysics.transform.position.x + diffN.x;
				pos.y = rootNodePhysics.transform.position.y + diffN.y;
			}
			this.targetHeadPos = pos;


			// Sideways reach as a fraction of neckLength sets the tilt, 45 degrees per neckLength;
			// diff is taken before clamping, so this can exceed 45.
			float ang = diff.x / neckLength;

			Quaternion extra = Quaternion.Euler(0, 0, ang * 45);

			headNodePhysics.GetComponent<Rigidbody>().MoveRotation(extra);
		}
	}

	void LateUpdate()
	{
		// Runs every frame, so the head keeps being driven to the last target even without input.
		this.headNodePhysics.GetComponent<Rigidbody>().MovePosition(this.targetHeadPos);
	}

	Vector2 downPos = new Vector2();
}
