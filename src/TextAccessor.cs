/*
 * Gives one text property over whichever of Unity's Text, TextMeshProUGUI or TextMeshPro sits on
 * the same object. Awake finds the component and records its kind, and the property calls Awake
 * itself if it has not run yet. That lets other scripts read or set text before this object wakes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TextAccessor : MonoBehaviour
{
	private Text textBasic;
	private TextMeshProUGUI tmpUIText;
	private TextMeshPro tmpText;

	public enum eType
	{
		ET_TEXT,
		ET_TMP_UI_TEXT,
		ET_TMP_TEXT,
	};

	eType type;

	bool initialised;

	public string text 
	{ 
		get
		{
			if(!initialised)Awake();
			switch(type)
			{
				case eType.ET_TEXT:return textBasic.text;
				case eType.ET_TMP_UI_TEXT:return tmpUIText.text;
				case eType.ET_TMP_TEXT:return tmpText.text;
			}
			return string.Empty;
		}
		set
		{
			if(!initialised)Awake();
			switch(type)
			{
				case eType.ET_TEXT:textBasic.text=value;break;
				case eType.ET_TMP_UI_TEXT:tmpUIText.text=value;break;
				case eType.ET_TMP_TEXT:tmpText.text=value;break;
			}
		}
	}

	void Awake()
	{
		textBasic=GetComponent<Text>();
		tmpUIText=GetComponent<TextMeshProUGUI>();
		tmpText=GetComponent<TextMeshPro>();

		// Checked in this order, so Text wins when several kinds are present.
		if(textBasic!=null)type=eType.ET_TEXT;
		else if(tmpUIText!=null)type=eType.ET_TMP_UI_TEXT;
		else if(tmpText!=null)type=eType.ET_TMP_TEXT;
		else Global.DebugLogError("TextAccessor: Unhandled font type: "+gameObject.name);

		initialised=true;
	}
}
