/*
 * Reports through IsStarted whether its Start has run; Loading._Load waits on it.
 */
using UnityEngine;

public class LoadingCamera : MonoBehaviour {

	private bool isStarted;

	public bool IsStarted {
		get {
			return isStarted;
		}
	}

	void Awake ()
	{
		isStarted = false;
	}

	void Start () {
		isStarted = true;
	}
	
}
