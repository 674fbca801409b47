/*
 * Reads or writes three AimGameManager settings through PreviewLabs.PlayerPrefs, passing each
 * field by ref so one method serves both directions; only a write is flushed to storage.
 */
using UnityEngine;

public class SerializeSystem : MonoBehaviour {

	static public void Serialize(bool write)
	{
		PreviewLabs.PlayerPrefs.SerializeBool("G_useBails",ref AimGameManager.sInst.useBails,write);
		PreviewLabs.PlayerPrefs.SerializeInt("G_scoreToWin",ref AimGameManager.sInst.scoreToWin,write);
		PreviewLabs.PlayerPrefs.SerializeBool("G_soundMute",ref AimGameManager.sInst.soundActive,write);

		Global.DebugLogWarning("SERIALIZING: "+(write?"WRITING":"READING")+"   file: "+PreviewLabs.PlayerPrefs.fileName);
	
		if(write) PreviewLabs.PlayerPrefs.Flush();
	}
}
