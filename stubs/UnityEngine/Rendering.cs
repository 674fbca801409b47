// Stands in for Unity 5's rendering API as the scripts use it: Renderer and its kinds
// (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer, ParticleSystemRenderer and
// the legacy ParticleRenderer), Material, Shader, Texture, Texture2D, Sprite and Camera. Nothing is
// drawn: the values are kept. Textures, sprites and materials are blank assets made with `new`
// (or Sprite.Create). Camera maps between world and screen from its transform, projection values
// and the Screen size.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public Shader()
		{
		}

		public Shader(string name)
		{
			this.name = name;
		}

		/// <summary>Plain: every name is found, as a blank shader of that name.</summary>
		public static Shader Find(string name)
		{
			return new Shader(name);
		}
	}

	/// <summary>A set of named values: colours, floats and textures.</summary>
	public class Material : Object
	{
		public Shader shader;

		[System.NonSerialized] Dictionary<string, Color> colors = new Dictionary<string, Color>();
		[System.NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
		[System.NonSerialized] Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material()
		{
			name = "Material";
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "Material";
		}

		/// <summary>A copy of another material's shader and values.</summary>
		public Material(Material source)
		{
			if (source == null)
			{
				name = "Material";
				return;
			}
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

		/// <summary>White until set.</summary>
		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetInt(string propertyName, int value) { floats[propertyName] = value; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}
	}

	/// <summary>A blank image of a size.</summary>
	public class Texture : Object
	{
		[SerializeField] protected int m_Width;
		[SerializeField] protected int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}
	}

	/// <summary>A region of a texture, drawn around a pivot.</summary>
	public class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		float m_PixelsPerUnit;

		Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			m_Texture = texture;
			m_Rect = rect;
			m_Pivot = pivot;
			m_PixelsPerUnit = pixelsPerUnit;
			if (texture != null)
				name = texture.name;
		}

		/// <summary>pivot is given as a fraction of the rect (0.5, 0.5 is the centre).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite(texture, rect, pivot, pixelsPerUnit);
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		/// <summary>In pixels from the rect's corner, as Unity reports it.</summary>
		public Vector2 pivot { get { return new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height); } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
	}

	/// <summary>
	/// In Unity a Renderer is a Component with its own enabled flag. `material` gives this
	/// renderer its own copy of the first shared material on first use (and from then on that copy
	/// is the shared one), as Unity does; with no material it makes a blank one.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		[SerializeField] protected Material[] m_Materials = new Material[0];
		// The materials this renderer made for itself through material/materials.
		[System.NonSerialized] List<Material> ownCopies = new List<Material>();

		public Material sharedMaterial
		{
			get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				// A new array each change: Instantiate may leave two renderers sharing the old one.
				Material[] list = m_Materials != null && m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
				list[0] = value;
				m_Materials = list;
			}
		}

		public Material[] sharedMaterials
		{
			get { return m_Materials != null ? (Material[])m_Materials.Clone() : new Material[0]; }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		public Material material
		{
			get { return materials[0]; }
			set { sharedMaterial = value; }
		}

		/// <summary>This renderer's own copies of its materials (at least one), made on first use.</summary>
		public Material[] materials
		{
			get
			{
				Material[] list = m_Materials != null && m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
				bool changed = list.Length != (m_Materials != null ? m_Materials.Length : 0);
				for (int i = 0; i < list.Length; i++)
				{
					if (list[i] == null || !ownCopies.Contains(list[i]))
					{
						Material copy = list[i] == null ? new Material() : new Material(list[i]);
						if (list[i] != null)
							copy.name = list[i].name + " (Instance)";
						ownCopies.Add(copy);
						list[i] = copy;
						changed = true;
					}
				}
				if (changed)
					m_Materials = list;
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	/// <summary>The legacy (pre-Shuriken) particle renderer, which Unity 5 still had.</summary>
	public class ParticleRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	/// <summary>A line through a list of points; the points are kept.</summary>
	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[] { Vector3.zero, new Vector3(0f, 0f, 1f) };
		[SerializeField] float m_StartWidth = 1f;
		[SerializeField] float m_EndWidth = 1f;

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index);
				return;
			}
			Vector3[] list = (Vector3[])m_Positions.Clone();
			list[index] = position;
			m_Positions = list;
		}

		public void SetWidth(float start, float end)
		{
			m_StartWidth = start;
			m_EndWidth = end;
		}
	}

	/// <summary>
	/// Maps between world and screen points. Screen points are pixels from the bottom left, with
	/// z the distance in front of the camera (along its forward axis). The view follows the
	/// transform's position and rotation (not its scale); an orthographic camera shows
	/// orthographicSize world units from the centre to the top edge, a perspective one
	/// fieldOfView degrees from bottom to top.
	/// </summary>
	public class Camera : Behaviour
	{
		public bool orthographic = false;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;

		[System.NonSerialized] float m_Aspect = -1f;

		// The live cameras (not those in prefabs) that are enabled on active objects.
		static List<Camera> Live()
		{
			List<Camera> live = new List<Camera>();
			foreach (Object o in FindObjectsOfType(typeof(Camera)))
			{
				Camera c = o as Camera;
				if (c != null && c.isActiveAndEnabled)
					live.Add(c);
			}
			return live;
		}

		/// <summary>
		/// The first enabled camera on an active object tagged "MainCamera"; if no camera is so
		/// tagged, the first enabled camera on an active object; else null.
		/// </summary>
		public static Camera main
		{
			get
			{
				List<Camera> live = Live();
				foreach (Camera c in live)
					if (c.gameObject.CompareTag("MainCamera"))
						return c;
				return live.Count > 0 ? live[0] : null;
			}
		}

		/// <summary>Screen width over height, unless set.</summary>
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f)
					return m_Aspect;
				return Screen.height > 0 ? (float)Screen.width / (float)Screen.height : 1f;
			}
			set { m_Aspect = value; }
		}

		// Half the view's height and width, in world units, at a distance in front of the camera.
		void HalfExtents(float distance, out float halfW, out float halfH)
		{
			halfH = orthographic ? orthographicSize : distance * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfW = halfH * aspect;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfW, halfH;
			HalfExtents(local.z, out halfW, out halfH);
			float w = Screen.width, h = Screen.height;
			float nx = halfW != 0f ? local.x / halfW : 0f;
			float ny = halfH != 0f ? local.y / halfH : 0f;
			return new Vector3((nx + 1f) * 0.5f * w, (ny + 1f) * 0.5f * h, local.z);
		}
	}
}
