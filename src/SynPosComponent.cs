/*
 * Keeps a 20-slot history of received positions for a GeneralUnit, newest at index 0, filled by
 * SynTransPosition. Each frame, while the unit is alive and the online-fight state holds, Update
 * plays the history back at network time minus (average delay + 0.1 s). When samples bracket that
 * render time, it moves the transform halfway toward the interpolated point. When every sample is
 * older, it extrapolates instead: within 1 s of the newest sample it projects the last measured
 * velocity forward, and beyond that it keeps moving along the last direction at the unit's
 * NormalSpeed. Unlike SynNextPointComponent, it only writes the transform and never sets way
 * points.
 */
using UnityEngine;

public class SynPosComponent : MonoBehaviour
{
    private struct SynTransState
    {
        internal double timestamp;
        internal Vector3 pos;
    }

    private int m_TimestampCount;
    /// <summary>
    /// Same shifting buffer as the other sync components: capacity 20, newest first, oldest
    /// dropped.
    /// </summary>
    private SynTransState[] m_BufferedState = new SynTransState[20];

    private GeneralUnit _unit;

    void Awake()
    {
        _unit = GetComponent<GeneralUnit>();
        for( int i = 0; i < m_BufferedState.Length; i++ )
        {
            m_BufferedState[i] = new SynTransState();
        }
    }

    void Update()
    {
        if( _unit.CurState == UnitState.Die || !GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE|GameState.IS_IN_FIGHT) ) return;

        double tmpDelay = OnlinePathPointCollector.Inst.AvgDelay + 0.1;
        double currTime = NetworkManager_F.Instance.NetWorkTime - tmpDelay;

        if( (m_BufferedState[0].timestamp > currTime) )
        {
            for( int i = 0; i < m_TimestampCount; i++ )
            {
                // Stops at the first sample at or before the render time. If none qualifies, it
                // uses the oldest sample, and percentage then lands outside 0..1 unless the two
                // ends coincide.
                if( m_BufferedState[i].timestamp <= currTime || i == m_TimestampCount - 1 )
                {
                    //更具时间插值
                    SynTransState preLowerPos = m_BufferedState[Mathf.Max(i-1,0)];
                    SynTransState postUpperPos = m_BufferedState[i];
                    double diffTime = preLowerPos.timestamp - postUpperPos.timestamp;
                    float percentage = 0f;
                    if( diffTime > 0.0001 ) {
                        percentage = (float)((currTime - postUpperPos.timestamp)/diffTime);
                    }
                    // A factor of 0.5 per frame converges much faster than SynNextPointComponent's
                    // 0.1.
                    transform.position = Vector3.Lerp(transform.position,Vector3.Lerp(postUpperPos.pos,preLowerPos.pos,percentage),0.5f);

                    break;
                }
            }
        }
        else {
            // Worked example: newest sample at t=10.2 at (2,0) and previous at t=10.0 at (0,0),
            // with a render time of 10.5. That gives dis 0.3, velocity (2,0)/0.2 = (10,0), and a
            // position of (2,0)+(3,0) = (5,0).
            double lastToCurrDis = currTime - m_BufferedState[0].timestamp;
            if( lastToCurrDis < 1 && m_TimestampCount >= 2 )
            {
                UnityEngine.Vector3 lastPos = m_BufferedState[0].pos;
                UnityEngine.Vector3 lastToCurrPos = m_BufferedState[0].pos - m_BufferedState[1].pos;
                float lastToCurrTime = (float)(m_BufferedState[0].timestamp - m_BufferedState[1].timestamp);

                // Two samples with the same timestamp would divide by zero, so that frame is
                // skipped.
                if( lastToCurrTime != 0 )
                {
                    // The position is assigned directly, without easing, so small jumps are
                    // possible when switching from interpolation.
                    transform.position = lastPos + (lastToCurrPos / lastToCurrTime * (float)lastToCurrDis);
                }
            }
            else if( m_TimestampCount >= 2 )
            {
                UnityEngine.Debug.Log("extrapolation position: -------------------------------" + Time.time);
                // After 1 s without fresh data, the unit keeps moving at NormalSpeed per second
                // along the last observed direction. If the two newest samples are identical, the
                // normalized vector is zero and the unit stays put.
                transform.position += (m_BufferedState[0].pos-m_BufferedState[1].pos).normalized * _unit.NormalSpeed * Time.deltaTime;
            }
        }
    }

    public void SynTransPosition(UnityEngine.Vector3 _position,double _timestamp)
    {
        for( int i = m_BufferedState.Length - 1; i >= 1; i-- )
        {
            m_BufferedState[i].pos = m_BufferedState[i-1].pos;
            m_BufferedState[i].timestamp = m_BufferedState[i-1].timestamp;
        }
        m_BufferedState[0].timestamp = _timestamp;
        m_BufferedState[0].pos = _position;
        m_TimestampCount++;
        // Caps the count at 20, so the loops above never index past the buffer.
        if( m_TimestampCount > m_BufferedState.Length )
        {
            m_TimestampCount = m_BufferedState.Length;
        }
    }
}
