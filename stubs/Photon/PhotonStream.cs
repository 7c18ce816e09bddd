// Stand-in for the Photon networking plug-in: the value queue handed to OnPhotonSerializeView (offline; only local writes happen)
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Write mode queues values; read mode hands them back in order, and null once the queue is empty.
/// </summary>
public class PhotonStream {
	readonly bool writing;
	readonly Queue<object> values = new Queue<object>();

	public PhotonStream(bool write, object[] incoming = null) {
		writing = write;
		if (incoming != null) {
			foreach (object value in incoming)
				values.Enqueue(value);
		}
	}

	public bool isWriting { get { return writing; } }

	public bool isReading { get { return !writing; } }

	public int Count { get { return values.Count; } }

	public void SendNext(object obj) {
		if (!writing) {
			Debug.LogError("Error: you cannot write/send to a stream that is in reading mode");
			return;
		}
		values.Enqueue(obj);
	}

	public object ReceiveNext() {
		if (writing) {
			Debug.LogError("Error: you cannot read this stream that you are writing!");
			return null;
		}
		return values.Count > 0 ? values.Dequeue() : null;
	}

	public object[] ToArray() {
		return values.ToArray();
	}
}

public struct PhotonMessageInfo {
	public PhotonView photonView;
	readonly double sentTime;

	public PhotonMessageInfo(PhotonView view, double timestamp) {
		photonView = view;
		sentTime = timestamp;
	}

	public double timestamp { get { return sentTime; } }
}
