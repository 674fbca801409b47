// Stands in for Unity 5's 3D physics API: Physics, LayerMask, Rigidbody, ForceMode,
// RigidbodyConstraints, Collider and its Box/Sphere/Capsule/Mesh kinds, PhysicMaterial, Collision
// and ContactPoint.
// Nothing is simulated: a Rigidbody keeps its velocity, spin and flags, its position and rotation
// are its transform's, and forces only change the kept velocity. The host delivers contacts as
// the physics engine would, by sending OnCollisionEnter/Stay with a Collision built by one of its
// public constructors, or OnTriggerEnter/Stay/Exit with the other Collider.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>Kept, not applied: nothing is simulated.</summary>
		public static Vector3 gravity = defaultGravity;
	}

	/// <summary>
	/// A set of layers as bits (layer n is bit n). Layer names are Unity's built-in ones; the host
	/// may name the project's own layers (8 to 31) in LayerMask.layerNames. Unknown names count as
	/// no layer.
	/// </summary>
	public struct LayerMask
	{
		public static readonly string[] layerNames = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		/// <summary>The layer's index, or -1 for a name no layer has.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			for (int i = 0; i < layerNames.Length; i++)
				if (layerNames[i] == layerName)
					return i;
			return -1;
		}

		public static int GetMask(params string[] names)
		{
			int mask = 0;
			if (names == null)
				return 0;
			foreach (string n in names)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
					mask |= 1 << layer;
			}
			return mask;
		}
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		// Settings (copied by Instantiate, as Unity's serialized ones are).
		public float mass = 1f;
		public float drag = 0f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public RigidbodyConstraints constraints = RigidbodyConstraints.None;

		// State (not copied: a new instance starts at rest).
		[System.NonSerialized] Vector3 _velocity;
		[System.NonSerialized] Vector3 _angularVelocity;

		public Vector3 velocity
		{
			get { return _velocity; }
			set { _velocity = value; }
		}

		public Vector3 angularVelocity
		{
			get { return _angularVelocity; }
			set { _angularVelocity = value; }
		}

		/// <summary>The transform's world position; setting it moves the transform.</summary>
		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>The transform's world rotation; setting it turns the transform.</summary>
		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}

		/// <summary>
		/// Changes the kept velocity as one physics step of the force would: Force and
		/// Acceleration act over Time.fixedDeltaTime, Impulse and VelocityChange at once; Force and
		/// Impulse are divided by the mass. A kinematic body ignores forces.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			velocity = velocity + VelocityChangeFor(force, mode);
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		/// <summary>A force given in the body's local axes.</summary>
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			AddForce(transform.rotation * force, mode);
		}

		/// <summary>
		/// Plain: the linear part only (as AddForce). The turn a force off the centre would give
		/// depends on an inertia that this stand-in does not model.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
		}

		Vector3 VelocityChangeFor(Vector3 force, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Impulse: return force / m;
				case ForceMode.VelocityChange: return force;
				case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
				default: return force / m * Time.fixedDeltaTime;
			}
		}
	}

	public enum PhysicMaterialCombine
	{
		Average = 0,
		Multiply = 1,
		Minimum = 2,
		Maximum = 3
	}

	/// <summary>An asset of surface values; kept, not applied.</summary>
	public class PhysicMaterial : Object
	{
		public float bounciness = 0f;
		public PhysicMaterialCombine bounceCombine = PhysicMaterialCombine.Average;

		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// In Unity a Collider is a Component with its own enabled flag (not a Behaviour). Contacts
	/// are delivered by the host; a disabled collider is the host's to skip.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger = false;
		[SerializeField] PhysicMaterial m_Material;

		/// <summary>Plain: the same material as sharedMaterial (Unity would make an instance).</summary>
		public PhysicMaterial material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public PhysicMaterial sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		/// <summary>The Rigidbody on this object or the nearest parent that has one, else null.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>0 = X, 1 = Y, 2 = Z.</summary>
		public int direction = 1;
	}

	public struct ContactPoint
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		Collider m_ThisCollider;
		Collider m_OtherCollider;
		float m_Separation;

		/// <summary>For the host: a contact at a world point with the normal pointing from the other collider.</summary>
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider = null, Collider otherCollider = null, float separation = 0f)
		{
			m_Point = point;
			m_Normal = normal;
			m_ThisCollider = thisCollider;
			m_OtherCollider = otherCollider;
			m_Separation = separation;
		}

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public Collider thisCollider { get { return m_ThisCollider; } }
		public Collider otherCollider { get { return m_OtherCollider; } }
		public float separation { get { return m_Separation; } }
	}

	/// <summary>
	/// What OnCollisionEnter/Stay/Exit receive: the other object of the contact, seen from the
	/// object that gets the message.
	/// </summary>
	public class Collision
	{
		readonly GameObject m_GameObject;
		readonly Collider m_Collider;
		readonly Rigidbody m_Rigidbody;
		readonly Vector3 m_RelativeVelocity;
		readonly ContactPoint[] m_Contacts;

		/// <summary>
		/// For the host: the other collider, its velocity relative to the receiver, and the
		/// contacts (none is allowed). The rigidbody is the other collider's attached one.
		/// </summary>
		public Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts)
		{
			m_Collider = other;
			m_GameObject = other != null ? other.gameObject : null;
			m_Rigidbody = other != null ? other.attachedRigidbody : null;
			m_RelativeVelocity = relativeVelocity;
			m_Contacts = contacts ?? new ContactPoint[0];
		}

		/// <summary>
		/// For the host: a contact with another object at one point. The collider is the other
		/// object's Collider (null if it has none) and the rigidbody its attached one (or, with no
		/// collider, the object's own Rigidbody). thisCollider is the receiver's collider, if known.
		/// </summary>
		public Collision(GameObject other, Vector3 relativeVelocity, Vector3 point, Vector3 normal, Collider thisCollider = null)
		{
			m_GameObject = other;
			m_Collider = other != null ? other.GetComponent<Collider>() : null;
			if (m_Collider != null)
				m_Rigidbody = m_Collider.attachedRigidbody;
			else if (other != null)
				m_Rigidbody = other.GetComponent<Rigidbody>();
			m_RelativeVelocity = relativeVelocity;
			m_Contacts = new ContactPoint[] { new ContactPoint(point, normal, thisCollider, m_Collider) };
		}

		public GameObject gameObject { get { return m_GameObject; } }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Rigidbody; } }
		public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : (m_GameObject != null ? m_GameObject.transform : null); } }
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
		public ContactPoint[] contacts { get { return m_Contacts; } }
	}
}
