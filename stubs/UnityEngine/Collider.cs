// Stand-in for the game engine (UnityEngine): colliders, collisions and ray hits. Plain, not the engine's code.
namespace UnityEngine
{
	// Every collider is a box: BoxCollider its center/size, the others (capsule, mesh) a unit box,
	// all through the transform. bounds is that box's world axis-aligned bounds.
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		public virtual Bounds bounds
		{
			get { return Box(Vector3.zero, Vector3.one); }
		}

		protected Bounds Box(Vector3 vCenter, Vector3 vSize)
		{
			Bounds b = new Bounds(transform.TransformPoint(vCenter), Vector3.zero);
			for (int i = 0; i < 8; ++i)
			{
				Vector3 vCorner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				b.Encapsulate(transform.TransformPoint(vCenter + Vector3.Scale(vSize, vCorner)));
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } }

		public override Bounds bounds
		{
			get { return Box(center, size); }
		}
	}

	public class CapsuleCollider : Collider
	{
	}

	public class MeshCollider : Collider
	{
	}

	// What one side of a contact is told: the other collider, its object (its rigidbody's object when
	// it has one), the other's velocity minus this one's, and one contact at the overlap centre with
	// the normal pointing from the other towards this one.
	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
	}
}
