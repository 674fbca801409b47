/*
 * Shows a player's combo progress on two report lines. The main line carries the hit count and,
 * when a combo ends, a rating. The aux line carries reversal, air and save messages. FinishReport
 * only stores the rating and sets the main line's duration; Update shows the stored rating once
 * the main line is no longer active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ComboReportController : MonoBehaviour
{
    public ReportController mainReportLine;
    public ReportController auxReportLine;
    public Text comboCountText;
    public Text comboTypeText;
    public TextMeshProUGUI superTypeText;
    public Text comboEndText;
    public Text comboEndSoloText;
    public TextMeshProUGUI comboReport;
    public enum eComboTypes {ECT_UNKNOWN, ECT_VOLLEY, ECT_REBOUND, ECT_AIR}
    public enum eSuperType {EST_OFF, EST_SUPERSHOT}
    public enum eComboEnd {ECE_COMBO, ECE_FINISH}

    bool showing = false;
    float shownTime = 0;
    bool slideOff = false;
    float minShowTime = 2;
    /// <summary>
    /// Hit count from the latest SetHitText, which FinishReport uses to choose the rating.
    /// </summary>
    int reportHitCount = 0;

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

    /// <summary>
    /// Rating waiting to be shown; an empty string means nothing is pending, and Update empties it
    /// after showing it.
    /// </summary>
    string reportResultText = string.Empty;
    void Update ()
    {
        if (reportResultText.Length > 0 && !mainReportLine.IsActive())
        {
            mainReportLine.ShowText("<size=" + Settings.sInst.CR_MainTextSize.ToString() + ">" + reportResultText + "</size>", Settings.sInst.CR_comboRatingDuration, true);
            mainReportLine.PunchText();
            mainReportLine.FlashText();
            mainReportLine.ForceIn();
            reportResultText = string.Empty;
        }
    }

    public void Init(int playerNo)
    {

    }

    public void SetAuxText(string text, float duration)
    {
        auxReportLine.ShowText(text, duration, false);
    }

    public void SetHitText(int hitCount, bool aerial, bool reversal)
    {
        reportHitCount = hitCount;
        // The first hit shows only an optional reversal message. The count appears from the second
        // hit, as the number followed by the localized hit word, and from the third hit the main
        // line also gets the punch effect.
        if (hitCount == 1)
        {
            if (reversal)
            {
                auxReportLine.ShowText("<size=" + Settings.sInst.CR_AuxTextSize.ToString() + ">" + Localization.GetText("#COMBO_REVERSAL") + "</size>", Settings.sInst.CR_reversalMsgDuration, false);
            }
        }
        else
        {
            mainReportLine.ShowText("<size=" + Settings.sInst.CR_MainTextSize.ToString() + ">" + hitCount.ToString() + Localization.GetText("#COMBO_HIT") + "</size>", 0, hitCount > 2);
            if (hitCount > 2)
                mainReportLine.PunchText();
            if (aerial)
            {
                // The aux line punches only if it was already showing a message when the air kick
                // arrived.
                bool punch = auxReportLine.IsActive();
                auxReportLine.ShowText("<size=" + Settings.sInst.CR_AuxTextSize.ToString() + ">" + Localization.GetText("#COMBO_AIR") + "</size>", Settings.sInst.CR_AuxTextDuration, (hitCount > 2 && punch));
                if (punch)
                    auxReportLine.PunchText();
            }
        }
    }

    public void FinishReport(float outTime)
    {
        // The rating is chosen now from reportHitCount, but Update shows it only after
        // mainReportLine stops being active.
        mainReportLine.SetDuration(outTime);
        reportResultText = GetReportText(reportHitCount);
    }

    public string GetReportText(int hits)
    {
        // Uses the same thresholds as the panel: 10 hits is above 9 and within 14, which gives the
        // fifth report; the empty result is reached only above 9999.
        for (int i = 0; i < comboReportLimits.Length; i++)
        {
            if (comboReportLimits[i] >= hits)
            {
                return Localization.GetText(comboReportNames[i]);
            }
        }
        return string.Empty;
    }
}
