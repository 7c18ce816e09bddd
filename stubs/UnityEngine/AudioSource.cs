// Stand-in for the Unity engine: audio sources and clips. Nothing is heard; a source plays for its clip's length.
namespace UnityEngine {
	public enum AudioRolloffMode {
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public class AudioClip : Object {
		// Length in seconds; a clip without sound data lasts no time.
		public float length { get; set; }
	}

	public class AudioSource : Behaviour {
		bool started;
		float startTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		public bool isPlaying {
			get {
				if (!started || clip == null) return false;
				return loop || Time.time - startTime < clip.length;
			}
		}

		public void Play() {
			started = clip != null;
			startTime = Time.time;
		}

		public void Stop() {
			started = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
		}

		public void PlayOneShot(AudioClip clip) {
		}
	}
}
