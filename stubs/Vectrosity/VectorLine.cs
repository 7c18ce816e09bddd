// Stands in for Vectrosity, the line-drawing plug-in: a line keeps its points and draw range; nothing is drawn.
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous, Discrete, Points }

	public enum Joins { Fill, Weld, None }

	public class VectorLine {
		public string name;
		// The caller's array itself, so later writes to it show in the line.
		public Vector3[] points3;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public bool active = true;
		public int drawStart;
		public int drawEnd;
		// How many times the line was drawn.
		public int drawCount;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins) {
			this.name = name;
			points3 = points;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
			drawEnd = points != null && points.Length > 0 ? points.Length - 1 : 0;
		}

		public void Draw3D() {
			if (active) drawCount++;
		}
	}
}
