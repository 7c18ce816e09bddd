// Stand-in for the Unity engine: Input fed by the host (keys, mouse button 0 and the single touch it makes).
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public sealed class Input {
		static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(),
			held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Vector3 mouse, nextMouse, lastMouse;
		static bool button, nextButton, pressed, released;

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool anyKey { get { return held.Count > 0 || button; } }
		public static bool anyKeyDown { get { return down.Count > 0 || pressed; } }
		public static bool multiTouchEnabled { get; set; }

		public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 ? button : held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 ? pressed : down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 ? released : up.Contains(key); }
		public static bool GetMouseButton(int b) { return b == 0 && button; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && pressed; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && released; }
		/// <summary>
		/// Always 0 for any name, whereas Unity returns the configured axis value and throws for an
		/// axis that is not set up in its input settings.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }

		// The mouse button doubles as the one finger on the touch screen.
		public static int touchCount { get { return button || released ? 1 : 0; } }
		/// <summary>
		/// The index is ignored, and a touch is built even when touchCount is 0, whereas Unity
		/// throws for an index out of range.
		/// </summary>
		public static Touch GetTouch(int index) {
			Touch t = new Touch();
			t.position = new Vector2(mouse.x, mouse.y);
			t.deltaPosition = new Vector2(mouse.x - lastMouse.x, mouse.y - lastMouse.y);
			t.deltaTime = Time.deltaTime;
			t.tapCount = 1;
			t.phase = pressed ? TouchPhase.Began : released ? TouchPhase.Ended
				: (mouse.x != lastMouse.x || mouse.y != lastMouse.y) ? TouchPhase.Moved : TouchPhase.Stationary;
			return t;
		}
		public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new Touch[] { GetTouch(0) }; } }

		internal static void Press(KeyCode key) { queued.Add(key); }
		internal static void SetMouse(Vector3 position, bool isDown) { nextMouse = position; nextButton = isDown; }

		internal static void NextFrame() {
			up.Clear();
			up.UnionWith(held);
			held.Clear();
			down.Clear();
			down.UnionWith(queued);
			held.UnionWith(queued);
			up.ExceptWith(held);
			queued.Clear();
			lastMouse = mouse;
			mouse = nextMouse;
			pressed = nextButton && !button;
			released = !nextButton && button;
			button = nextButton;
		}

		internal static void Reset() {
			queued.Clear(); down.Clear(); held.Clear(); up.Clear();
			mouse = nextMouse = lastMouse = new Vector3(0f, 0f, 0f);
			button = nextButton = pressed = released = false;
		}
	}
}
