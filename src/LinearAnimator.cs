/*
 * Plays curve-driven tweens on this GameObject. StartAnimator queues entries in animList, and each
 * Update advances them by frame time, samples their set's AnimationCurve at elapsed/duration,
 * multiplies by the set's scale, and writes one local position axis, the uniform local scale,
 * AlphaAccessor alpha or Image fill. Non-looping entries that reach their duration apply that end
 * value and are then removed. StopAll drops entries without a final write.
 */
using System.Collections.Generic;
using UnityEngine;

public class LinearAnimator : MonoBehaviour
{

    #region inner types

    [System.Serializable]
	public struct LinearAnimatorSet
    {
        public AnimationCurve linearAnim;
        public float scale;
	}

    [System.Serializable]
	public class LinearAnim
    {
        public int animatorSet;
		public eAnimateAxis axis;
        public float duration;
        public bool flipped;
        public bool looping;

        public float __time;
	}

    public enum eAnimateAxis
    {
        /// <summary>
        /// X, Y and Z must stay first and in this order, because Update casts them to 0, 1 and 2 as
        /// position indices.
        /// </summary>
        EAA_X,
        EAA_Y,
        EAA_Z,
        EAA_SCALE,
        EAA_ALPHA,
        EAA_IMAGE_FILL
    }

    /// <summary>
    /// Names for animatorSets indices, for objects whose sets follow this order (ReportController).
    /// Pass as (int).
    /// </summary>
    public enum eMoveIndex
    {
        MI_MOVEMENT = 0,
        MI_MOVEMENT_REVERSE = 1,
        MI_SECONDARY_MOVEMENT = 2,
        MI_TERTIARY_MOVEMENT = 3
    }
    #endregion


    #region public
    public LinearAnimatorSet[] animatorSets;


    /// <summary>
    /// When set, a finished alpha entry that ends at exactly 0 deactivates the GameObject, which
    /// also stops its Update.
    /// </summary>
    public bool disableOnHidden;

    #endregion
    public List<LinearAnim> animList = new List<LinearAnim>();

    public int AnimationsActive()
    {
        return animList.Count;
    }

    /// <summary>
    /// Reads only the oldest queued entry, or returns -1 when nothing is queued.
    /// </summary>
    public float GetCurrentAnimTime()
    {
        if (animList.Count > 0)
        {
            return animList[0].__time;
        }
        else
        {
            return -1f;
        }
    }

    /// <summary>
    /// Appends rather than replaces, so two entries on one axis both run and the later one wins
    /// each frame. A negative forceTime starts at 0, while forceTime 0.5 with duration 1 starts
    /// halfway.
    /// </summary>
    public void StartAnimator(int animatorSet, eAnimateAxis axis, float duration, bool flipped = false, float forceTime = -1)
    {
        LinearAnim anim = new LinearAnim();
        anim.animatorSet = animatorSet;
        anim.axis = axis;
        anim.duration = duration;
        if (forceTime >= 0)
        {
            anim.__time = forceTime;
        }
        else
        {
            anim.__time = 0;
        }

        anim.flipped = flipped;

        animList.Add(anim);
    }
    /// <summary>
    /// The next Update then clamps matching non-looping entries to their end value and removes
    /// them.
    /// </summary>
    public void Finish(int i){
            foreach(LinearAnim anim in animList){
                if (anim.animatorSet == i){
                    anim.__time=anim.duration;
                }
            }
    }

    public void StopAll()
    {
        animList.Clear();
    }

    void Start()
    {
    }

    void Update()
    {
        // i advances only when the entry stays, since Remove shifts later entries into slot i.
        for (int i = 0; i < animList.Count; )
        {
            LinearAnim anim = animList[i];
            anim.__time += Time.deltaTime;
            // Looping entries wrap, so duration 2 and time 2.3 become 0.3. Other entries clamp, so
            // their last sample is at exactly 1.
            if (anim.__time >= anim.duration)
            {
                if (anim.looping)
                {
                    anim.__time -= anim.duration;
                }
                else
                {
                    anim.__time = anim.duration;
                }
            }

            switch (anim.axis)
            {
                case eAnimateAxis.EAA_X:
                case eAnimateAxis.EAA_Y:
                case eAnimateAxis.EAA_Z:
                    Vector3 posn = transform.localPosition;
                    // The value is curve(t/duration) * scale, negated when flipped; curve 0.5 with
                    // scale 200 flipped gives -100. Only the animated axis changes.
                    posn[(int)anim.axis] = animatorSets[anim.animatorSet].linearAnim.Evaluate(anim.__time / anim.duration) * animatorSets[anim.animatorSet].scale * (anim.flipped ? -1 : 1);
                    transform.localPosition = posn;
                    break;

                case eAnimateAxis.EAA_SCALE:
                    // flipped is ignored here, and all three components get the same value.
                    Vector3 scale = transform.localScale;
                    scale.x = animatorSets[anim.animatorSet].linearAnim.Evaluate(anim.__time / anim.duration) * animatorSets[anim.animatorSet].scale;
                    scale.y = scale.z = scale.x;
                    transform.localScale = scale;
                    break;

                // Alpha is clamped to 0..1 after scaling, so an overshooting curve still yields a
                // valid value.
                case eAnimateAxis.EAA_ALPHA:
                    Global.Assert(gameObject.GetComponent<AlphaAccessor>() != null, "Need an AlphaAccessor on this object: " + gameObject.name);
                    gameObject.GetComponent<AlphaAccessor>().alpha = Mathf.Clamp01(animatorSets[anim.animatorSet].linearAnim.Evaluate(anim.__time / anim.duration) * animatorSets[anim.animatorSet].scale);
                    break;

                case eAnimateAxis.EAA_IMAGE_FILL:
                    Global.Assert(gameObject.GetComponent<UnityEngine.UI.Image>() != null, "Need an Image on this object: " + gameObject.name);
                    gameObject.GetComponent<UnityEngine.UI.Image>().fillAmount = Mathf.Clamp01(animatorSets[anim.animatorSet].linearAnim.Evaluate(anim.__time / anim.duration) * animatorSets[anim.animatorSet].scale);
                    break;

                default:
                    break;
            }

            // Removal comes after the write, so each finished entry applies its end sample once.
            if (!anim.looping && anim.__time >= anim.duration)
            {
                if (disableOnHidden && anim.axis == eAnimateAxis.EAA_ALPHA && gameObject.GetComponent<AlphaAccessor>().alpha == 0)
                {
                    gameObject.SetActive(false);
                }

                animList.Remove(anim);
            }
            else
            {
                i++;
            }
        }
    }
}
