/*
 * Passes a report line index on to ScreenManager.sInst.StartReportLine.
 */
using UnityEngine;

public class SurvivalWonHelper : MonoBehaviour
{
	public void ReportLineShown(int line)
	{
		ScreenManager.sInst.StartReportLine(line);
	}
}
