// Stand-in for the Unity engine: an orthographic camera that maps between screen, viewport and world points.
namespace UnityEngine {
	public class Camera : Behaviour {
		Matrix4x4 projection;
		bool customProjection;

		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
		// Normalised viewport rectangle on the screen.
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera tagged MainCamera, else the first camera found.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera))) {
					Camera cam = o as Camera;
					if (cam == null || !cam.enabled) continue;
					if (cam.gameObject.tag == "MainCamera") return cam;
					if (first == null) first = cam;
				}
				return first;
			}
		}

		public Rect pixelRect {
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		public float aspect {
			get {
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		// Follows orthographicSize and the aspect until a script sets its own matrix.
		public Matrix4x4 projectionMatrix {
			get {
				if (customProjection) return projection;
				float h = orthographicSize, w = orthographicSize * aspect;
				return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
			}
			set {
				projection = value;
				customProjection = true;
			}
		}

		public void ResetProjectionMatrix() {
			customProjection = false;
		}

		// The view always follows the transform; there is no separate view matrix to reset.
		public void ResetWorldToCameraMatrix() {
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) {
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position) {
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		// z of the viewport point is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			Matrix4x4 m = projectionMatrix;
			float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
			Vector3 local = new Vector3((nx - m.m03) / m.m00, (ny - m.m13) / m.m11, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Matrix4x4 m = projectionMatrix;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float nx = m.m00 * local.x + m.m03, ny = m.m11 * local.y + m.m13;
			return new Vector3((nx + 1f) / 2f, (ny + 1f) / 2f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(p, transform.rotation * Vector3.forward);
		}
	}
}
