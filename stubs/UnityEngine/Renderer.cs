// Stand-in for the Unity engine: renderers, kept as holders of their materials and settings; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		bool on = true;
		Material[] mats;

		public bool enabled { get { return on; } set { on = value; } }
		public bool isVisible { get { return on && gameObject.activeInHierarchy; } }

		// Size of the drawn shape before the transform's scale; a unit box unless set.
		public Vector3 localSize = Vector3.one;

		public Bounds bounds {
			get { return new Bounds(transform.position, Vector3.Scale(localSize, transform.localScale)); }
		}

		public Material material {
			get { return materials.Length > 0 ? mats[0] : null; }
			set { mats = new Material[] { value }; }
		}

		public Material sharedMaterial {
			get { return material; }
			set { material = value; }
		}

		public Material[] sharedMaterials {
			get { return materials; }
			set { materials = value; }
		}

		public Material[] materials {
			get {
				if (mats == null) mats = new Material[] { new Material() };
				return mats;
			}
			set { mats = value; }
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class MeshFilter : Component {
		public Mesh mesh { get; set; }

		public Mesh sharedMesh {
			get { return mesh; }
			set { mesh = value; }
		}
	}

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh { get; set; }

		// Copies the skinned mesh as it stands; there is no skinning, so it is the mesh unchanged.
		public void BakeMesh(Mesh mesh) {
			if (sharedMesh != null) mesh.CopyFrom(sharedMesh);
		}
	}

	public class LineRenderer : Renderer {
		readonly List<Vector3> points = new List<Vector3>();

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public int positionCount { get { return points.Count; } }

		public void SetVertexCount(int count) {
			while (points.Count < count) points.Add(Vector3.zero);
			if (points.Count > count) points.RemoveRange(count, points.Count - count);
		}

		public void SetPosition(int index, Vector3 position) {
			if (index >= points.Count) SetVertexCount(index + 1);
			points[index] = position;
		}

		public Vector3 GetPosition(int index) {
			return points[index];
		}

		public void SetWidth(float start, float end) {
			startWidth = start;
			endWidth = end;
		}
	}
}
