/*
 * Shows "+value" score popups from a fixed pool and reuses floaters round-robin.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreFloaterManager : MonoBehaviour 
{
	public GameObject[] floaters;
	private int floaterIdx = 0;

	void Start () 
	{
	}
	
	public void Reset () 
	{
		foreach (GameObject g in floaters)
		{
			g.SetActive(false);
		}
		floaterIdx = 0;
	}

	public void SetFloater(Vector3 pos, int value)
	{
		floaters[floaterIdx].SetActive(true);
		floaters[floaterIdx].GetComponent<Animator>().SetTrigger("Play");
		floaters[floaterIdx].transform.GetChild(0).GetComponent<TextAccessor>().text = "+" + value.ToString();
		floaters[floaterIdx].transform.position = pos;
		// Wraps to zero; with 4 floaters, the fifth call reuses index 0.
		floaterIdx = (floaterIdx + 1) % floaters.Length;
	}
}
