// Stand-in for the Unity engine: frame time on a fixed step, advanced by EngineHost.Frame.
namespace UnityEngine {
	public sealed class Time {
		public const float Step = 1f / 30f;
		static float scale = 1f;
		static double now, real, sinceLoad;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float fixedDeltaTime { get { return Step; } set { } }
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeSinceLevelLoad { get { return (float)sinceLoad; } }
		public static float timeScale {
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Reset() {
			now = real = sinceLoad = 0.0;
			deltaTime = 0f;
			frameCount = 0;
			scale = 1f;
		}

		internal static void Advance() {
			frameCount++;
			real += 1.0 / 30.0;
			deltaTime = Step * scale;
			now += scale / 30.0;
			sinceLoad += scale / 30.0;
		}

		internal static void LevelLoaded() { sinceLoad = 0.0; }

		// Real time goes on while the application is paused; frame time does not.
		internal static void PassReal(double seconds) { real += seconds; }
	}
}
