// Stand-in for the Photon networking plug-in: the hidden behaviour that delivers queued callbacks each frame
using UnityEngine;

internal sealed class PhotonHandler : MonoBehaviour {
	void Update() {
		PhotonNetwork.DispatchPending();
	}
}
