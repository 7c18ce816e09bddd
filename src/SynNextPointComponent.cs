/*
 * Keeps a 20-slot history of received next points for a MovableUnit, newest at index 0, filled by
 * ReveiveNextPoint, which also steers the unit to the newest point at once. Each frame, while the
 * unit is alive and the online-fight state holds, Update computes a render time equal to network
 * time minus (average delay + 0.1 s). If the newest sample is later than the render time, it finds
 * the first sample at or before that time. A moving unit is given that sample as its next way
 * point; otherwise the unit is eased 10% toward a point interpolated between that sample and the
 * next newer one. If every sample is older than the render time, the unit is eased toward the
 * newest sample.
 */
using UnityEngine;

public class SynNextPointComponent : MonoBehaviour
{
    private struct SynTransState
    {
        internal double timestamp;
        internal Vector3 pos;
    }

    private int m_TimestampCount;
    /// <summary>
    /// Fixed capacity of 20; each new sample shifts the rest down one slot, and the oldest falls
    /// off the end.
    /// </summary>
    private SynTransState[] m_BufferedState = new SynTransState[20];

    private MovableUnit movUnit;


    void Awake()
    {
        movUnit = GetComponent<MovableUnit>();
        for( int i = 0; i < m_BufferedState.Length; i++ )
        {
            m_BufferedState[i] = new SynTransState();
        }
    }

    void Update()
    {
        if( movUnit.CurState == UnitState.Die || !GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE|GameState.IS_IN_FIGHT) ) return;
        // With no samples yet, the buffer holds only default zero entries, so nothing is done.
        if( m_TimestampCount == 0 )
        {
            return;
        }

        // For example, AvgDelay 0.15 gives a delay of 0.25, so NetworkTime 100.0 gives a render
        // time of 99.75.
        double tmpDelay = OnlinePathPointCollector.Inst.AvgDelay + 0.1;
        double currTime = NetworkManager_F.Instance.NetWorkTime - tmpDelay;

        if( (m_BufferedState[0].timestamp > currTime) )
        {
            for( int i = 0; i < m_TimestampCount; i++ )
            {
                // The i == count-1 case falls back to the oldest buffered sample when every sample
                // is newer than the render time.
                if( m_BufferedState[i].timestamp <= currTime || i == m_TimestampCount - 1 )
                {
                    if( movUnit.CurState == UnitState.Move )
                    {
                        movUnit.SetNextWayPoint(m_BufferedState[i].pos);
                    }
                    else
                    {
                        //更具时间插值
                        SynTransState preLowerPos = m_BufferedState[Mathf.Max(i-1,0)];
                        SynTransState postUpperPos = m_BufferedState[i];
                        // Newer minus older, so percentage is 0 at the older sample and 1 at the
                        // newer one. For example, older t=99.6 and newer t=99.9 with render time
                        // 99.75 give 0.15/0.3 = 0.5, the midpoint. When i is 0, both ends are the
                        // same sample, diffTime is 0, and percentage stays 0.
                        double diffTime = preLowerPos.timestamp - postUpperPos.timestamp;
                        float percentage = 0f;
                        if( diffTime > 0.0001 ) {
                            percentage = (float)((currTime - postUpperPos.timestamp)/diffTime);
                        }
                        // Moving 10% of the remaining distance each frame smooths out jumps, but
                        // how fast it converges depends on the frame rate.
                        transform.position = Vector3.Lerp(transform.position,Vector3.Lerp(postUpperPos.pos,preLowerPos.pos,percentage),0.1f);
                    }

                    break;
                }
            }
        }
        else {

            transform.position = Vector3.Lerp(transform.position,m_BufferedState[0].pos,0.1f);
        }
    }

    public void ReveiveNextPoint(UnityEngine.Vector3 _position,double _timestamp)
    {
        for( int i = m_BufferedState.Length - 1; i >= 1; i-- )
        {
            m_BufferedState[i].pos = m_BufferedState[i-1].pos;
            m_BufferedState[i].timestamp = m_BufferedState[i-1].timestamp;
        }
        m_BufferedState[0].timestamp = _timestamp;
        m_BufferedState[0].pos = _position;
        // The count saturates at the buffer length, so it always tells how many slots hold real
        // samples.
        m_TimestampCount++;
        if( m_TimestampCount > m_BufferedState.Length )
        {
            m_TimestampCount = m_BufferedState.Length;
        }
        // The unit is steered to the newest point as soon as it arrives, independent of the
        // delayed playback in Update.
        movUnit.SetNextWayPoint(_position);
    }

    void OnDrawGizmos()
    {
        if( m_TimestampCount > 0 )
        {
            Gizmos.color = Color.green;
            // Editor-only marker: a green sphere of radius 5 at the newest sample.
            Gizmos.DrawSphere(m_BufferedState[0].pos,5f);
        }
    }
}
