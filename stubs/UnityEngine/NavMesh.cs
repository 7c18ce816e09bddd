// Stand-in for the Unity engine: navigation. The whole world counts as walkable; agents keep their destination
// but are not moved.
namespace UnityEngine {
	public struct NavMeshHit {
		public Vector3 position { get; set; }
		public float distance { get; set; }
		public bool hit { get; set; }
	}

	public class NavMesh {
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask) {
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.hit = true;
			return true;
		}
	}

	public class NavMeshAgent : Behaviour {
		public float speed { get; set; } = 3.5f;
		public Vector3 destination { get; set; }
		public Vector3 velocity { get; set; }

		public bool SetDestination(Vector3 target) {
			destination = target;
			return true;
		}
	}
}
