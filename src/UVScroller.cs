/*
 * Scrolls a RawImage's texture by moving its UV rectangle each frame by offset times speed per
 * second. For example, an offset of (1,0) with speed 0.5 moves it half a texture width per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class UVScroller : MonoBehaviour
{
    public Vector2 offset;
    public float speed;
    int type;

    // Use this for initialization
    void Start()
    {
        type = -1;

        if (GetComponent<RawImage>() != null)
        {
            type = 0;
        }

        Global.Assert(type >= 0, "Unhandled rendering type. Please add it");
    }

    // Update is called once per frame
    void LateUpdate()
    {
        switch (type)
        {
            case 0:
                Rect r = GetComponent<RawImage>().uvRect;
                r.center += offset * speed * Time.deltaTime;
                GetComponent<RawImage>().uvRect = r;
                break;
        }
    }
}
