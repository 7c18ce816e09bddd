// Stand-in for the Unity engine: immediate-mode GUI and gizmos. Nothing is drawn and no button is ever pressed.
namespace UnityEngine {
	public class GUILayoutOption {
	}

	public class GUI {
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		/// <summary>
		/// Returns the value it was given, so a toggle never flips, whereas in Unity a click
		/// returns the new state.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text) { return value; }
	}

	public class GUILayout {
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
	}

	public class Gizmos {
		public static Color color { get; set; } = Color.white;

		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
