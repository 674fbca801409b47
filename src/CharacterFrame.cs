/*
 * Shows one character choice in a selection grid. Select lights or dims the frame while it is
 * still free. Pick marks it as taken, darkens its colours by Settings' pickedCharacterDim and
 * disables its button. Reset frees it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterFrame : MonoBehaviour 
{
    public GameObject backing;
    public GameObject dimFace;
    public GameObject litFace;
    public Color delitButton;
    public Color litButton;
    public bool picked = false;
	// Use this for initialization
	void Start () 
    {
        
	}
    
    public void Reset()
    {
        picked = false;
        // picked is cleared before Select runs, since Select ignores picked frames.
        Select(false);
        GetComponent<Button>().interactable = true;
    }

    public void Pick()
    {
        // Lerping from black by pickedCharacterDim darkens the lit colour; 0.5 gives half
        // brightness.
        backing.GetComponent<Image>().color = Color.Lerp(Color.black, litButton, Settings.sInst.pickedCharacterDim);
        dimFace.SetActive(false);
        litFace.SetActive(true);
        litFace.GetComponent<Image>().color = Color.Lerp(Color.black, Color.white, Settings.sInst.pickedCharacterDim);
        GetComponent<Button>().interactable = false;
        picked = true;
    }

    public void Select(bool select)
    {
        if (!picked)
        {
            backing.GetComponent<Image>().color = select ? litButton : delitButton;
            litFace.GetComponent<Image>().color = Color.white;
            dimFace.SetActive(!select);
            litFace.SetActive(select);
        }
    }
	// Update is called once per frame
	void Update () 
    {
		
	}
}
