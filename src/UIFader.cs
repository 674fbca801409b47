/*
 * Runs a full-screen fade of its Image as a single shared instance. It steps a fade value between
 * 0 and 1 each frame and maps that value to alpha through an animation curve. A fade-out (fadeOut
 * true) raises the value to 1 and leaves the image showing, while a fade-in lowers it to 0 and
 * switches the object off. The component disables itself when a fade ends, and IsFinished reports
 * this.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
[RequireComponent(typeof(Image))]
public class UIFader : MonoBehaviour 
{
    public float fadeTime = 0.5f;
    float currFadeTime;
    int fadeDir = 0;
    public AnimationCurve[] fadeStyle;

    public Color[] colours;
    public int colourIndex = 0;

    float fadeValue = 0f;

    public static UIFader sInst;
    
    void Awake()
    {
        Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
        sInst = this;

        GetComponent<Image>().color = Color.black;
    }

    void Start () 
    {
    }

    void Update()
    {
        float dt = Time.deltaTime;

        // A long frame advances the fade by at most 1/15 s, so a 0.5 s fade moves at most about
        // 0.13 per frame.
        if (dt > 1f/15f)
        {
            dt = 1f/15f;    // Prevent massive framerate jumps
        }

        if (fadeDir > 0)
        {
            fadeValue += dt / currFadeTime;

            if (fadeValue >= 1f)
            {
                fadeValue = 1f;
                fadeDir = 0;
                enabled = false;
            }

            UpdateVal();
        }
        else if (fadeDir < 0)
        {
            // Negative direction lowers alpha. It ends with the whole object switched off and the
            // component disabled.
            fadeValue -= dt / currFadeTime;

            if (fadeValue <= 0f)
            {
                fadeValue = 0f;
                fadeDir = 0;
                enabled = false;
                gameObject.SetActive(false);
            }

            UpdateVal();
        }
        else
        {
            // Reached only when the component is enabled with no fade running; the object stays
            // shown only if the value is above zero.
            enabled = false;

            // Turn off the renderer if we're not fading
            if (fadeValue == 0f)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }

    public static void SetFader(bool fadeOut)
    {
        sInst.FullSetFader(fadeOut, 0, sInst.fadeTime, false);
    }
    public static void SetFader (bool fadeOut, bool force)
    {
        sInst.FullSetFader(fadeOut, 0, sInst.fadeTime, force);
    }

    public static void SetFader(bool fadeOut, int colourIndex, float fadeTime, bool force)
    {
        sInst.FullSetFader(fadeOut, colourIndex, fadeTime, force);
    }

    public void FullSetFader(bool fadeOut, int newColourIndex, float newFadeTime, bool force)
    {
        fadeDir = fadeOut ? 1 : -1;

        colourIndex = newColourIndex;

        currFadeTime = newFadeTime;

        if (force)
        {
            // Without force, a new fade carries on from the current value instead of jumping to
            // its start.
            fadeValue = fadeOut ? 0 : 1;
        }

        gameObject.SetActive(true);
        enabled = true;
    }

    public static bool IsFinished()
    {
        return !sInst.enabled;
    }

    void UpdateVal()
    {
        Color c = colours[colourIndex];
        // With more than one curve, each colour index picks its own curve; with a single curve,
        // all colours share it.
        c.a = fadeStyle[fadeStyle.Length > 1 ? colourIndex : 0].Evaluate(fadeValue);
        GetComponent<Image>().color = c;
    }
}
