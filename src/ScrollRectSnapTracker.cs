using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Fades this item by its distance in pages from the ScrollSnap's current position, and enables
/// touch only close to it.
/// </summary>
[RequireComponent(typeof(AlphaAccessor))]
public class ScrollRectSnapTracker : MonoBehaviour
{
    public ScrollSnap scrollSnap;
    public Touchable touch;
    public float touchRange;
    public float fadeRange;

    public int itemIndex = -1;

    AlphaAccessor alphaAcc;

    // Use this for initialization
    void Start()
    {
        // Searches upward from this object, itself included, for a ScrollSnap unless one is
        // already assigned.
        Transform parentTransform = transform;
        alphaAcc = GetComponent<AlphaAccessor>();

        // Find a scrollSnap.
        while(parentTransform != null && scrollSnap == null)
        {
            if(parentTransform.GetComponent<ScrollSnap>() != null)
            {
                scrollSnap = parentTransform.GetComponent<ScrollSnap>();
            }
            else
            {
                parentTransform = parentTransform.parent;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // itemIndex must be set before the first Update, because -1 means it is unset.
        Global.Assert(itemIndex >= 0, "Failed to find item index");

        float loc = scrollSnap.CurrentScreenFrac();
        // With fadeRange 2, item 3 and position 2.5, diff is 0.5 and alpha is 0.75. At a diff of 2
        // or more, alpha is 0.
        float diff = Mathf.Abs(itemIndex - loc);

        // Remember; alpha is inverted, so we want 1 within the range and 0 outside the range
        float alpha = Mathf.Clamp01(1.0f - (diff / fadeRange));

        if(touch != null)
        {
            touch.enabled = diff < touchRange;
        }

        alphaAcc.alpha = alpha;
    }
}
