/*
 * Photon-observed component that sends every movable unit's position as one string, unreliably, on
 * each serialize tick of the owner. A receiving peer hands the string to DispatchUnitPosition
 * together with info.timestamp, the sender's send time, so positions can be placed on a timeline.
 * Lost packets are not resent, so each packet must carry a complete snapshot.
 */
using UnityEngine;

public class PositionSynchronizer2 : Photon.MonoBehaviour {

	// Use this for initialization
	void Awake () {
        photonView.observed = this;
		photonView.synchronization = ViewSynchronization.Unreliable;
	}

    void OnPhotonSerializeView(PhotonStream stream,PhotonMessageInfo info)
    {
        if( photonView.isMine )
        {
            if( stream.isWriting )
            {
                string unitPosStr = OnlinePathPointCollector.Inst.CollectAllMovableUnitPosition();
                stream.SendNext(unitPosStr);
            }
        }
        else {
            if( stream.isReading )
            {
                object data = stream.ReceiveNext();
                if(data is string)
                {
                    string unitPosStr = (string)data;
                    // info.timestamp is the Photon server time at which this update was sent, not
                    // the time it arrived.
                    OnlinePathPointCollector.Inst.DispatchUnitPosition(unitPosStr,info.timestamp);

                    UnityEngine.Debug.Log("new Package arrive  timestamp:" + info.timestamp + "        NetWorkTime:" + NetworkManager_F.Instance.NetWorkTime);
                }
            }
        }
    }
}
