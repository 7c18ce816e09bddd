/*
 * Photon-observed component that sends the string from
 * OnlinePathPointCollector.CollectNextPointsData unreliably on each serialize tick of the owner. A
 * receiving peer casts the payload to string and passes it to DispatchNextPointData with
 * info.timestamp, the sender's send time. A payload that is not a string makes the cast throw
 * InvalidCastException.
 */
using UnityEngine;

public class TransInspetor2D : Photon.MonoBehaviour {

    // Use this for initialization
    void Awake () {
        photonView.observed = this;
        photonView.synchronization = ViewSynchronization.Unreliable;
    }

	void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
	{
        if( photonView.isMine ) {
            if( stream.isWriting )
            {
                stream.SendNext(OnlinePathPointCollector.Inst.CollectNextPointsData());
            }
        } else {
            if( stream.isReading )
            {
                string _positionData = (string)stream.ReceiveNext();
                OnlinePathPointCollector.Inst.DispatchNextPointData(_positionData,info.timestamp);
            }
        }
	}
}
