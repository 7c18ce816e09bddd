// Stand-in for the Photon networking plug-in: the behaviour base class that finds the object's PhotonView
namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		// A scene or prefab would carry the view ([RequireComponent]); an object built in code gets one here.
		public PhotonView photonView {
			get {
				PhotonView view = GetComponent<PhotonView>();
				if (view == null)
					view = gameObject.AddComponent<PhotonView>();
				return view;
			}
		}
	}
}
