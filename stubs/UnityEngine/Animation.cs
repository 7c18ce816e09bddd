// Stand-in for the Unity engine: the legacy Animation component, keeping the name of the clip it plays.
namespace UnityEngine {
	public enum PlayMode {
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum WrapMode {
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class Animation : Behaviour {
		public string clipName = "";
		public WrapMode wrapMode;
		public bool playAutomatically = true;

		// The clip being played, or null when stopped.
		public string playing { get; private set; }
		public bool isPlaying { get { return playing != null; } }

		public bool IsPlaying(string name) {
			return playing == name;
		}

		public bool Play() {
			return Play(clipName);
		}

		public bool Play(string animation) {
			if (string.IsNullOrEmpty(animation)) return false;
			playing = animation;
			return true;
		}

		public bool Play(string animation, PlayMode mode) {
			return Play(animation);
		}

		public void Stop() {
			playing = null;
		}

		public void Stop(string name) {
			if (playing == name) playing = null;
		}
	}
}
