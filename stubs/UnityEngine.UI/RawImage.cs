// Stand-in for Unity's UnityEngine.UI.RawImage: holds its texture and UV rectangle.
namespace UnityEngine.UI
{
	public class RawImage : Graphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}

		/// <summary>The part of the texture shown, in UV units; (0,0,1,1) shows it all once.</summary>
		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; }
		}

		public override Texture mainTexture
		{
			get { return m_Texture; }
		}
	}
}
