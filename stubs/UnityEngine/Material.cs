// Stand-in for the Unity engine: materials and meshes, kept as holders of the values set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material() {
		}

		public Material(Material source) {
			name = source.name;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			foreach (KeyValuePair<string, Color> kv in source.colors) colors[kv.Key] = kv.Value;
		}

		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string propertyName, Color color) {
			colors[propertyName] = color;
		}

		public Color GetColor(string propertyName) {
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		/// <summary>
		/// True only for names set on this material, whereas Unity answers from the shader's
		/// properties, whatever has been set.
		/// </summary>
		public bool HasProperty(string propertyName) {
			return colors.ContainsKey(propertyName);
		}
	}

	// Holder of vertex data; only triangles are split into sub-meshes.
	public class Mesh : Object {
		int[][] subMeshes = new int[][] { new int[0] };

		public Mesh() {
		}

		/// <summary>
		/// The getter hands back the stored array itself, so writing into it changes the mesh,
		/// whereas Unity returns a fresh copy on each get.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];

		public int subMeshCount {
			get { return subMeshes.Length; }
			set {
				int[][] next = new int[Math.Max(1, value)][];
				for (int i = 0; i < next.Length; i++) next[i] = i < subMeshes.Length ? subMeshes[i] : new int[0];
				subMeshes = next;
			}
		}

		// All sub-meshes' triangles in a row; setting them leaves one sub-mesh.
		public int[] triangles {
			get {
				List<int> all = new List<int>();
				foreach (int[] t in subMeshes) all.AddRange(t);
				return all.ToArray();
			}
			set { subMeshes = new int[][] { (int[])value.Clone() }; }
		}

		public int[] GetTriangles(int submesh) {
			return (int[])subMeshes[submesh].Clone();
		}

		public void SetTriangles(int[] triangles, int submesh) {
			subMeshes[submesh] = (int[])triangles.Clone();
		}

		// Each vertex gets the normalised sum of the normals of the faces that use it.
		public void RecalculateNormals() {
			Vector3[] v = vertices;
			Vector3[] n = new Vector3[v.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3) {
				Vector3 face = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
				n[t[i]] += face;
				n[t[i + 1]] += face;
				n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}

		public void Clear() {
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			subMeshes = new int[][] { new int[0] };
		}

		internal void CopyFrom(Mesh source) {
			vertices = (Vector3[])source.vertices.Clone();
			normals = (Vector3[])source.normals.Clone();
			uv = (Vector2[])source.uv.Clone();
			subMeshes = new int[source.subMeshes.Length][];
			for (int i = 0; i < subMeshes.Length; i++) subMeshes[i] = (int[])source.subMeshes[i].Clone();
		}
	}
}
