// Stand-in for the Unity engine: particle systems, kept as holders of their play state; nothing is emitted.
namespace UnityEngine {
	public class ParticleSystem : Component {
		public float startLifetime { get; set; } = 5f;
		public bool isPlaying { get; private set; }
		public int particleCount { get { return 0; } }

		public void Play() {
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}

		public void Clear() {
		}
	}

	public class ParticleEmitter : Component {
		public bool emit { get; set; } = true;
	}
}
