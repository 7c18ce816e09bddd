/*
 * Drives a LineRenderer as a laser beam. While enabled, each frame it pulses the width and puts
 * the end point where a forward raycast hits, or 360 units out if nothing is hit. SetEnabled
 * relies on the LineRenderer fetched in Awake.
 */
using UnityEngine;

public class Laser : MonoBehaviour {

    private Transform trans;
    private LineRenderer lineRenderer;
    private RaycastHit hitInfo;

    private bool isEnabled = false;
    private float maxLength = 360.0f;

    void Awake() {
        trans = transform;
        isEnabled = false;

        lineRenderer = gameObject.GetComponent< LineRenderer>();
    }

    public void SetEnabled(bool _isEnabled) {

        isEnabled = _isEnabled;
        lineRenderer.enabled = isEnabled;
    }



	
	// Update is called once per frame
	void Update () {
        if (!isEnabled) {
            return;
        }
        // PingPong over 0.3 makes the width swing between 0.3 and 0.6, completing one full cycle
        // every 1.2 seconds.
        float curOffset = 0.3f + Mathf.PingPong(Time.time * 0.5f, 0.3f);

        lineRenderer.SetWidth(curOffset, curOffset);

        if (Physics.Raycast(trans.position, trans.forward, out hitInfo)) {
            // Point 1 is set along Vector3.forward at the hit distance, so the beam stops at the
            // surface.
            lineRenderer.SetPosition(1, (Vector3.forward * hitInfo.distance));
        } else {
            lineRenderer.SetPosition(1,Vector3.forward * maxLength); 
        }
    }
}
