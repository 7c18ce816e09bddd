// Stand-in for the Unity engine: a rectangle given by its corner and size.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Rect : IEquatable<Rect> {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float left, float top, float width, float height) {
			x = left;
			y = top;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// These edges are read-only here, while Unity lets xMin, yMin, xMax and yMax be set to
		/// move one edge and keep the opposite one.
		/// </summary>
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }

		public bool Contains(Vector2 point) {
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point) {
			return Contains(new Vector2(point.x, point.y));
		}

		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

		public bool Equals(Rect other) { return x == other.x && y == other.y && width == other.width && height == other.height; }
		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
