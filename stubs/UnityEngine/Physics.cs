// Stand-in for the Unity engine: rays and ray casts. No colliders are simulated, so casts never hit.
namespace UnityEngine {
	public struct Ray {
		Vector3 dir;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			dir = direction.normalized;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }

		public Vector3 GetPoint(float distance) {
			return origin + dir * distance;
		}

		public override string ToString() {
			return "Origin: " + origin + ", Dir: " + dir;
		}
	}

	public struct RaycastHit {
		public Collider collider { get; set; }
		public float distance { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		/// <summary>
		/// Only the collider's transform is given here, while Unity returns the attached
		/// rigidbody's transform first when there is one.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Physics {
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) {
			return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}
	}
}
