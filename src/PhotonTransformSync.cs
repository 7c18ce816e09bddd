using UnityEngine;

/// <summary>
/// Sends the child "Fighter" transform from the owner, and on other clients renders this object a
/// little in the past, blending between buffered states.
/// </summary>
public class PhotonTransformSync : Photon.MonoBehaviour
{
	/// syncing about position and rotation
	public enum SyncOption 
	{
		Pos,
		Rot,
		Trans
	}
	
	internal struct State
	{
		internal double timestamp;
		internal Vector3 pos;
		internal Quaternion rot;
	}
	
	
	public SyncOption syncOption = SyncOption.Trans;
	
	/// Buffer state
	private State[] m_BufferedState = new State[20];
	
	/// Timestamp count.
	private int m_TimestampCount;
	
	/// Transform.
	private Transform myTransform;
	
	private Transform fighter;
	
	/// How far in the past remote objects are rendered.
	[SerializeField]
	private double m_InterpolationBackTime = 0.35;
	
	/// Speed for synchronization methods
	private float physInterp = 0.1f;
	
	private void Awake()
	{
		myTransform = transform;
		fighter = myTransform.Find("Fighter");
		
		// This sets the global send rates for the whole client, not just this object.
		PhotonNetwork.sendRate = 20;
		PhotonNetwork.sendRateOnSerialize = 20;
		
		// With pings of 200 ms or more, rendering runs 0.5 s behind instead of 0.35 s so more late
		// packets still arrive in time.
		if (PhotonNetwork.GetPing() < 200)
			m_InterpolationBackTime = 0.35;
		else
			m_InterpolationBackTime = 0.5;
		
		// Unreliable sync means lost packets are not resent; the buffer and extrapolation hide the
		// gaps.
		photonView.observed = this;
		photonView.synchronization = ViewSynchronization.Unreliable;
		
		if(PhotonNetwork.offlineMode)
			this.enabled = false;
	}
	
	private void Update()
	{ 
		/// If we are connected and don't own the view
		if (PhotonNetwork.connected && photonView.isMine == false)
		{	
			// render the object `interpolationBackTime` in the past
			double interpolationTime = PhotonNetwork.time - m_InterpolationBackTime;
	 
			// we have a buffered state that's new enough for current time - 100ms
			if (m_BufferedState[0].timestamp > interpolationTime)
			{
				// Index 0 is the newest state; walk toward older ones to find the first at or
				// before the render time.
				for (int i = 0; i < m_TimestampCount; i++)
				{
					// find the closest timestamp
					if (m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount-1)
					{
						// The state we want to use
						State rhs = m_BufferedState[Mathf.Max(i - 1, 0)];
	 
						// The state at the time of the interpolationTime
						State lhs = m_BufferedState[i];
	 
						// Use the time between the two slots to determine if interpolation is necessary
						double length = rhs.timestamp - lhs.timestamp;
						float t = 0.0F;
						// As the time difference gets closer to 100 ms t gets closer to 1 in 
						// which case rhs is only used
						// Example:
						// Time is 10.000, so sampleTime is 9.900 
						// lhs.time is 9.910 rhs.time is 9.980 length is 0.070
						// t is 9.900 - 9.910 / 0.070 = 0.14. So it uses 14% of rhs, 86% of lhs
						if (length > 0.0001)
							t = (float)((interpolationTime - lhs.timestamp) / length);
										
						// Change the transform of the object to match 
						// the transformation recieved if it corresponds with
						// pos, rot or trans.
						if (syncOption == SyncOption.Trans){
							// if the t gets close to 1 we don't need to adjust lhs anymore
							myTransform.position = Vector3.Slerp(myTransform.position, Vector3.Slerp(lhs.pos, rhs.pos, t),physInterp);
							// A second Slerp at 0.1 moves only a tenth of the way per frame,
							// trailing the target and smoothing jitter.
							myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Slerp(lhs.rot, rhs.rot, t),physInterp);
						}else if (syncOption == SyncOption.Pos){
							myTransform.position = Vector3.Slerp(myTransform.position, Vector3.Slerp(lhs.pos, rhs.pos, t),physInterp);
						}else if (syncOption == SyncOption.Rot){
							myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Slerp(lhs.rot, rhs.rot, t),physInterp);
						}
						
						return;
					}
				}
			}
			else
			{
				// No state is recent enough, so movement is projected forward from the velocity of
				// the two newest states.
				double extrapolationLength = interpolationTime - m_BufferedState[0].timestamp;

				// Don't extrapolate for more than 1000 milliseconds
				// You can modify the time, our just stop updating the position if it lost
				// for several seconds (based on a timer)
				if (extrapolationLength < 1.0f && m_TimestampCount >= 2)
				{
					if (syncOption == SyncOption.Trans)
					{
						myTransform.position = m_BufferedState[0].pos + (m_BufferedState[0].pos - m_BufferedState[1].pos) / (float)(m_BufferedState[0].timestamp - m_BufferedState[1].timestamp) * (float)extrapolationLength;
						myTransform.rotation = m_BufferedState[0].rot;
					}
					else if (syncOption == SyncOption.Pos)
					{
						myTransform.position = m_BufferedState[0].pos + (m_BufferedState[0].pos - m_BufferedState[1].pos) / (float)(m_BufferedState[0].timestamp - m_BufferedState[1].timestamp) * (float)extrapolationLength;
					}
					else if (syncOption == SyncOption.Rot)
					{
						myTransform.rotation = m_BufferedState[0].rot;
					}
				}
				else
				{
					// With over 1 s of missing data or fewer than two states, the object simply
					// keeps moving forward along its local z axis.
					myTransform.Translate(0, 0, 200 * Time.deltaTime);
				}
			}
		}
	}
	
	private State state;
	
	private Vector3 position = Vector3.zero;
	private Quaternion roattion = Quaternion.identity;
	
	/// Sync the position and rotation
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			// Allow different scripts to specify whether they want to send
			// position or rotation data
			if (syncOption == SyncOption.Trans){
				// Reads from the Fighter child while Update writes to this root transform, so both
				// ends must carry the same hierarchy.
				stream.SendNext(fighter.position);
				stream.SendNext(fighter.rotation);
			}else if (syncOption == SyncOption.Pos)
				stream.SendNext(fighter.position);
			else if (syncOption == SyncOption.Rot)
				stream.SendNext(fighter.rotation);    
		}
		else
		{
			if (syncOption == SyncOption.Trans){
                position = (Vector3)stream.ReceiveNext();
                roattion = (Quaternion)stream.ReceiveNext();
			}else if (syncOption == SyncOption.Pos)
                position = (Vector3)stream.ReceiveNext();
			else if (syncOption == SyncOption.Rot)
                 roattion = (Quaternion)stream.ReceiveNext();
		
			// Shift the buffer sides one to the end
            for (int i = m_BufferedState.Length-1; i >= 1; i--)
             {
                    // Drops the oldest of the 20 states so index 0 is free for the new one.
                    m_BufferedState[i] = m_BufferedState[i-1];
             }
 
             // Save currect received state as 0 in the buffer, safe to overwrite after shifting
			state.pos = position;
			state.rot = roattion;
			state.timestamp = info.timestamp;
            m_BufferedState[0] = state;
             
             // Increment state count but never exceed buffer size
            	m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);
		}
	}
}
