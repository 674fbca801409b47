// Stand-in for Unity's UnityEngine.UI.Image: holds its sprite and fill amount (and colour, from
// Graphic).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		/// <summary>How much of a filled image shows, kept within 0 to 1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}
