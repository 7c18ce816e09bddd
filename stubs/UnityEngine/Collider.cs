// Stand-in for the Unity engine: colliders and collision reports, kept as plain holders.
namespace UnityEngine {
	public class Collider : Component {
		bool on = true;

		public bool enabled { get { return on; } set { on = value; } }
		public bool isTrigger { get; set; }

		// World-space box around the collider; a bare collider is a point at its transform.
		public virtual Bounds bounds {
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds {
			get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.localScale)); }
		}
	}

	public struct ContactPoint {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public class Collision {
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Collider collider { get; set; }
	}
}
