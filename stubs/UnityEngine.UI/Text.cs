// Stand-in for Unity's UnityEngine.UI.Text: holds its string (and colour, from Graphic). Rich
// text tags such as <size=64> are kept as written.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField] private string m_Text = string.Empty;

		/// <summary>The string shown; setting null stores an empty string.</summary>
		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}
	}
}
