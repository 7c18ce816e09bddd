/*
 * Casts a forward ray from this transform every frame. GetHitInfo returns the hit from the last
 * Update, which is reset to a default RaycastHit before each cast.
 */
using UnityEngine;

public class PerFrameRaycast : MonoBehaviour
{
    private RaycastHit hitInfo;
    private Transform trans;

    void Awake() {
        trans = transform;
    }

    void Update() {
        hitInfo = new RaycastHit();

        Physics.Raycast(trans.position, trans.forward, out hitInfo);
    }

    public RaycastHit GetHitInfo() {
        return hitInfo;
    }
}
