/*
 * Homes in on targetObject. Each frame it aims at the target plus a sideways wobble scaled by
 * noise, turns its forward toward that point by a fraction set by seekPrecision, and moves along
 * the new heading at speed.
 */
using UnityEngine;

public class SeekBullet : MonoBehaviour {

    public GameObject targetObject;
    public float speed = 15.0f;
    float seekPrecision = 1.3f;
    float noise;
    // Update is called once per frame
    void Update() {
        if (targetObject != null) {


            Vector3 destination = targetObject.transform.position;
            destination += transform.right * (Mathf.PingPong(Time.time, 1.0f) - 0.5f) * noise;
            Vector3 offest = destination - transform.position;
            float targetDis = offest.magnitude;
            offest /= targetDis;

            // The slerp fraction is deltaTime times 1.3, about 0.02 at 60 fps, so the bullet turns
            // gradually.
            Vector3 desirePos = Vector3.Slerp(transform.forward, offest, Time.deltaTime * seekPrecision);
            transform.rotation = Quaternion.LookRotation(desirePos);

            transform.position += desirePos * speed * Time.deltaTime;
        }
    }
}
