/*
 * Animates a per-player combo panel. Init chooses the player 1 or player 2 animation and hides the
 * panel. SetText slides the panel in from the second hit and updates the count and a rating chosen
 * by hit thresholds. SlideOff requests a hide, which Update carries out once minShowTime seconds
 * have passed since the panel was last updated.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ComboPanelController : MonoBehaviour
{
    public Text comboCountText;
    public Text comboTypeText;
    public TextMeshProUGUI superTypeText;
    public Text comboEndText;
    public Text comboEndSoloText;
    public TextMeshProUGUI comboReport;
    /// <summary>
    /// eComboTypes values index comboTypeNames by integer value, so the two must stay in the same
    /// order.
    /// </summary>
    public enum eComboTypes {ECT_UNKNOWN, ECT_VOLLEY, ECT_REBOUND, ECT_AIR}
    public enum eSuperType {EST_OFF, EST_SUPERSHOT}
    public enum eComboEnd {ECE_COMBO, ECE_FINISH}

    bool showing = false;
    float shownTime = 0;
    bool slideOff = false;
    float minShowTime = 2;

    private string[] comboTypeNames =
    {
        "",
        "#COMBO_VOLLEY",
        "#COMBO_REBOUND",
        "#COMBO_AIR"
    };

    private string[] superTypeNames =
    {
        "",
        "#SUPER_SUPERSHOT"
    };

    private string[] comboEndNames =
    {
        "#COMBOEND_COMBO",
        "#COMBOEND_FINISH"
    };

    private string[] comboReportNames =
    {
        "#COMBO_REPORT_01",
        "#COMBO_REPORT_02",
        "#COMBO_REPORT_03",
        "#COMBO_REPORT_04",
        "#COMBO_REPORT_05",
        "#COMBO_REPORT_06",
    };
    /// <summary>
    /// Upper hit count for the comboReportNames entry at the same index. For example, 5 hits is
    /// above 4 and within 6, which gives the third report; 9999 catches larger combos.
    /// </summary>
    private int[] comboReportLimits =
    {
        2,
        4,
        6,
        9,
        14,
        9999
    };
    
    // Use this for initialization
    void Start ()
    {
        
    }

    void Update ()
    {
        // A hide waits until minShowTime seconds after shownTime, which each text update moves
        // forward, so a hide requested just after an update is held back up to 2 seconds.
        if (slideOff && Time.time - shownTime > minShowTime)
        {
            SlideOffFinal();
            slideOff = false;
        }
    }

    public void Init(int playerNo)
    {
        GetComponent<Animator>().SetBool("IsPlayer1", playerNo == 0);
        GetComponent<Animator>().SetTrigger("Off");
        showing = false;
    }

    // Sets the hit count text and shows the panel if it isn't present
    // returns true if it has not yet been shown
    public bool SetText(int hitCount)
    {
        bool returnValue = false;
        // A single hit neither shows the panel nor changes its text, and the method returns false.
        if (hitCount >= 2)
        {
            if (!showing)
            {
                SlideIn();
                showing = true;
                returnValue = true;
                // The type text is cleared only when the panel first slides in, not on later hits.
                comboTypeText.text = string.Empty;
            }

            comboCountText.text = "<size=64>" + hitCount.ToString() + "</size><size=32>" + Localization.GetText("#COMBO_HIT") + "</size>";
            SetReportText(hitCount);
            shownTime = Time.time;
            // A new combo cancels a hide still pending from the last one.
            slideOff = false;
        }

        return returnValue;
    }

    public void SetTypeText(eComboTypes comboType)
    {
        // Ignored while the panel is hidden.
        if (showing)
        {
            comboTypeText.text = Localization.GetText(comboTypeNames[(int)comboType]);
            comboTypeText.GetComponent<Animator>().Play("ComboTypeShowHide");
            shownTime = Time.time;
        }
    }

    public void SetReportText(int hits)
    {
        for (int i = 0; i < comboReportLimits.Length; i++)
        {
            if (comboReportLimits[i] >= hits)
            {
                comboReport.text = Localization.GetText(comboReportNames[i]);
                return;
            }
        }
    }

    public void SlideIn()
    {
        GetComponent<Animator>().SetTrigger("Show");
        shownTime = Time.time;
    }

    public bool SlideOff()
    {
        // Returns false and requests nothing when the panel is not showing.
        if (showing)
        {
            slideOff = true;
            return true;
        }
        return false;
    }

    public void SlideOffFinal()
    {
        GetComponent<Animator>().SetTrigger("Hide");
        showing = false;
    }
}
