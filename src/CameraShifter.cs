/*
 * Moves the camera to a requested position and raises it as the screen gets narrower than 16:9.
 * The raise is the gap between Y4_3 and Y16_9, scaled so that 16:9 or wider adds nothing and 4:3
 * adds the full gap.
 */
using UnityEngine;

public class CameraShifter : MonoBehaviour 
{
    public float baseY;
    public Vector3 basePosition;
    public float Y16_9 = 2.35f;
    public float Y4_3 = 4.08f;
    

    void Awake()
    {
        baseY = transform.position.y;
    }

    public void SetPosition(Vector3 pos)
    {
        basePosition = pos;
        SetOffset();
    }

    void SetOffset()
    {
        float ratio = (float)Screen.width/(float)Screen.height;
        float scaleValue = ratio - 16.0f/9.0f;
        
        // scaleValue /= 4/3 - 16/9
        scaleValue = scaleValue / (4.0f/3.0f - 16.0f/9.0f);
        
        // A 1024x768 screen gives 1, so with the defaults y rises by 1.73; a 21:9 screen gives a
        // negative value, which is clamped to 0.
        scaleValue = Mathf.Max(0, scaleValue);
        Vector3 newPosition = basePosition;
        newPosition.y = basePosition.y + (Y4_3 - Y16_9) * scaleValue;
        transform.position = newPosition;
    }
    
    // Update is called once per frame
    void Update () 
    {
        
    }
}
