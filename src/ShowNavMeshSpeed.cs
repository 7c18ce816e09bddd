/*
 * Watches the NavMeshAgent's horizontal velocity. Once it has stayed below 1 unit per second for
 * more than 3 seconds, it sets the destination to the current position and restarts the timer. The
 * timer also restarts whenever speed rises.
 */
using UnityEngine;

public class ShowNavMeshSpeed : MonoBehaviour {
    private NavMeshAgent agent;

    public Vector3 _velocity;
    public Vector3 _preVelocity;

    private float preLowVelTime;
	// Use this for initialization
    void Start() {
        agent = GetComponent<NavMeshAgent>();
        preLowVelTime = Time.time;

        _preVelocity = Vector3.one;
    }

    // Update is called once per frame
    void Update() {
        _velocity = agent.velocity;
        _velocity.y = 0;
        // Comparing sqrMagnitude with 1 is the same as comparing speed with 1.
        if (_velocity.sqrMagnitude < 1.0f) {
            if ((Time.time - preLowVelTime) > 3.0f) {
                preLowVelTime = Time.time;
                agent.SetDestination(transform.position);
                return;
            }

        } else {
            preLowVelTime = Time.time;
        }
        _preVelocity = _velocity;

       
    }
}
