// Stand-in for the Unity engine: 3D vector math.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector3 : IEquatable<Vector3> {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) {
			this.x = x;
			this.y = y;
			z = 0f;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public Vector3 normalized { get { return Normalize(this); } }

		public void Normalize() {
			this = Normalize(this);
		}

		public static Vector3 Normalize(Vector3 v) {
			float m = v.magnitude;
			if (m > 1E-05f) return v / m;
			return zero;
		}

		public static float Dot(Vector3 lhs, Vector3 rhs) { return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z; }

		public static Vector3 Cross(Vector3 lhs, Vector3 rhs) {
			return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float Magnitude(Vector3 a) { return a.magnitude; }
		public static float SqrMagnitude(Vector3 a) { return a.x * a.x + a.y * a.y + a.z * a.z; }

		// Unsigned angle in degrees.
		public static float Angle(Vector3 from, Vector3 to) {
			return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 Lerp(Vector3 from, Vector3 to, float t) {
			t = Mathf.Clamp01(t);
			return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
		}

		// Turns the direction along the great circle and blends the lengths linearly.
		public static Vector3 Slerp(Vector3 from, Vector3 to, float t) {
			t = Mathf.Clamp01(t);
			float la = from.magnitude;
			float lb = to.magnitude;
			if (la < 1E-05f || lb < 1E-05f) return Lerp(from, to, t);
			Vector3 a = from / la;
			Vector3 b = to / lb;
			float dot = Mathf.Clamp(Dot(a, b), -1f, 1f);
			float length = la + (lb - la) * t;
			if (dot > 0.9999f) return Lerp(a, b, t).normalized * length;
			float angle = (float)Math.Acos(dot);
			Vector3 dir;
			if (dot < -0.9999f) {
				// Opposite directions: turn about any axis at right angles to them.
				Vector3 axis = Cross(a, Math.Abs(a.x) < 0.9f ? right : up).normalized;
				dir = Quaternion.AngleAxis(angle * t * Mathf.Rad2Deg, axis) * a;
			} else {
				float s = (float)Math.Sin(angle);
				dir = a * ((float)Math.Sin((1f - t) * angle) / s) + b * ((float)Math.Sin(t * angle) / s);
			}
			return dir.normalized * length;
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 d = target - current;
			float m = d.magnitude;
			if (m <= maxDistanceDelta || m == 0f) return target;
			return current + d / m * maxDistanceDelta;
		}

		public static Vector3 ClampMagnitude(Vector3 v, float maxLength) {
			if (v.sqrMagnitude > maxLength * maxLength) return v.normalized * maxLength;
			return v;
		}

		public static Vector3 Project(Vector3 v, Vector3 onNormal) {
			float d = Dot(onNormal, onNormal);
			// A normal whose squared length is under 1E-10 gives zero here, while Unity gives zero
			// only below Mathf.Epsilon, so Unity still projects onto very short normals.
			if (d < 1E-10f) return zero;
			return onNormal * (Dot(v, onNormal) / d);
		}

		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return SqrMagnitude(a - b) < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public bool Equals(Vector3 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z); }
		public override bool Equals(object other) { return other is Vector3 && Equals((Vector3)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString() {
			return "(" + Fmt(x) + ", " + Fmt(y) + ", " + Fmt(z) + ")";
		}

		// One decimal, without the minus sign on values that round to zero.
		internal static string Fmt(float f) {
			string s = f.ToString("F1", CultureInfo.InvariantCulture);
			return s == "-0.0" ? "0.0" : s;
		}
	}
}
