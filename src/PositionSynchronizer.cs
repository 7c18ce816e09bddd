/*
 * Photon-observed component that exchanges unit path-point strings between peers using reliable
 * delta-compressed serialization. The owner writes the string from
 * OnlinePathPointCollector.SynUnitPathPoint on every serialize tick, or a single byte 0 when there
 * is nothing to send. A non-owner writes an int 1 at most once per second and passes only string
 * payloads it reads to DispatchUnitPathPoint, so the placeholder byte is ignored.
 */
using UnityEngine;

public class PositionSynchronizer : Photon.MonoBehaviour {

	// Use this for initialization
	void Awake () {
        photonView.observed = this;
        // Set in Awake so the observation and reliability settings are in place before the first
        // serialize call.
        photonView.synchronization = ViewSynchronization.ReliableDeltaCompressed;
	}

    private float lastKeepConnectTime;
    void OnPhotonSerializeView(PhotonStream stream,PhotonMessageInfo info)
    {
        if( photonView.isMine )
        {
            if( stream.isWriting )
            {
                string unitPathStr = OnlinePathPointCollector.Inst.SynUnitPathPoint();
                // A string of length 0 or 1 also falls through to the byte 0 placeholder.
                if(!string.IsNullOrEmpty(unitPathStr) && unitPathStr.Length > 1)
                {
                    stream.SendNext(unitPathStr);
                }
                else
                {
                    stream.SendNext((byte)0);
                }
            }
        }
        else {
            if(stream.isWriting)
            {
                // lastKeepConnectTime starts at 0, so the first write happens as soon as Time.time
                // passes 1 s, and then at most once per second after that.
                if((UnityEngine.Time.time - lastKeepConnectTime) > 1.0f)
                {
                    lastKeepConnectTime = UnityEngine.Time.time;
                    stream.SendNext(1);
                }
            }
            if( stream.isReading )
            {
                object data = stream.ReceiveNext();
                if(data is string)
                {
                    string unitPathStr = (string)data;
                    OnlinePathPointCollector.Inst.DispatchUnitPathPoint(unitPathStr);
                }
            }
        }
    }
}
