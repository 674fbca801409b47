using UnityEngine;

public class DisableSelf : MonoBehaviour
{

    // Disable the object upon starting in the hierarchy
    void Awake()
    {
        // Awake runs once on load, so the object stays off until reactivated.
        gameObject.SetActive(false);
    }

}
