/*
 * Creates one copy of prefab on Awake and parents it here, keeping its local transform.
 */
using UnityEngine;

public class PrefabInstantiator : MonoBehaviour {

	public GameObject prefab;
	public GameObject obj;

	// Use this for initialization
	void Awake ()
	{
		obj = GameObject.Instantiate(prefab);
		obj.transform.SetParent(transform, false);
	}
}
