// Stand-in for the Unity engine: static batching, which only changes how things are drawn.
namespace UnityEngine {
	public class StaticBatchingUtility {
		public static void Combine(GameObject staticBatchRoot) {
		}
	}
}
