// Stand-in for TextMesh Pro's TMPro.TMP_Text and its two components, TextMeshProUGUI (on a UI
// canvas) and TextMeshPro (in the 3D world). They hold their string (and colour, from Graphic);
// rich text tags are kept as written.
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		[UnityEngine.SerializeField] private string m_text = string.Empty;

		/// <summary>The string shown; setting null stores an empty string.</summary>
		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}
}
