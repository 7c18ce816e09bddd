/*
 * Steers this object around obstacles on the collider layer with a small wall-following state
 * machine. Each frame it moves forward at moveSpeed. A collision turns it 90° right of the contact
 * direction and enters RightAvoid. Rays cast to its left switch it into LeftBack once that side is
 * clear, and when the left legs have covered the distance travelled on right legs it re-aims at
 * targetTrans. rightMoveDis and leftMoveDis accumulate leg lengths, measured from the last turn
 * points.
 */
using UnityEngine;

public class DetectDirection : MonoBehaviour
{
    private int detectLayerMask;
    private float radius = 0.5f;
    private float moveSpeed = 1.0f;

    private MoveState moveState;
    private float rightMoveDis;
    private float leftMoveDis;

    private Vector3 preRightTurnPoint;
    private Vector3 preLeftTurnPoint;


    public Transform targetTrans;
    // Use this for initialization
    void Start() {

        // A mask with only the collider layer's bit set, so the raycasts in DetectWay ignore every
        // other layer.
        detectLayerMask = 1 << LayerManager.Collider_Layer;

        TurnNormal();
    }

    // Update is called once per frame
    void Update() {

        transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
        switch (moveState) {
            case MoveState.Normal:

                break;
            case MoveState.RightAvoid:

                // Probes to the left, the side the obstacle was on. The result is a squared
                // distance, so with radius 0.5 the threshold is (2·0.5)² = 1: the object turns
                // once the nearest hit is over one unit away, or when nothing is hit within 100
                // units and MaxValue comes back.
                float detect = DetectWay(-transform.right);
                if (detect > (radius*2.0f*(radius*2.0f)) ) {

                    TurnLeft();
                }


                break;
            case MoveState.LeftBack:
                float tlmd = (transform.position - preLeftTurnPoint).magnitude;
                // Returns to the target heading once leftMoveDis plus the current left leg exceeds
                // the accumulated right-leg distance.
                if ((leftMoveDis + tlmd) > rightMoveDis) {
                    TurnNormal();
                }
                break;
            default:

                break;

        }
    }

    void TurnLeft() {


        preLeftTurnPoint = transform.position;
        moveState = MoveState.LeftBack;
        // A yaw of -90° about Y turns left; the right leg that ends here is added to rightMoveDis.
        transform.Rotate(new Vector3(0, -90, 0));
        rightMoveDis += (transform.position - preRightTurnPoint).magnitude;
    }

    void TurnRight(Vector3 _dir) {

        if (moveState == MoveState.RightAvoid) {
            rightMoveDis += (transform.position - preRightTurnPoint).magnitude;
        } else if (moveState == MoveState.LeftBack) {
            leftMoveDis += (transform.position - preLeftTurnPoint).magnitude;
        }
        moveState = MoveState.RightAvoid;

        transform.forward = _dir;
        preRightTurnPoint = transform.position;
    }

    void TurnNormal() {
        rightMoveDis = leftMoveDis = 0;

        // TurnNormal zeroes the vertical part so the heading stays level, and it leaves moveState
        // as it is. In LeftBack the distance check therefore passes again on later frames and
        // keeps re-aiming at the target.
        Vector3 dir = targetTrans.position - transform.position;
        dir.y = 0.0f;
        transform.forward = dir;
    }

    float DetectWay(Vector3 _direct) {
        Vector3 center = transform.position;
        // For _direct = -right the perpendicular is forward, so the three parallel rays start at
        // the centre and at radius ahead of and behind it.
        Vector3 dir = GenerateRightVertVector(_direct);
        dir.Normalize();

        Vector3 rightEdgePos = center + dir * radius;
        Vector3 leftEdgePos = center - dir * radius;

        float forwardDis = 100;

        float detectDis = float.MaxValue;
        RaycastHit hitInfo;

        if (Physics.Raycast(center, _direct, out hitInfo, forwardDis, detectLayerMask)) {
            float tmp = (hitInfo.point - center).sqrMagnitude;
            detectDis = tmp < detectDis ? tmp : detectDis;
        }
        if (Physics.Raycast(rightEdgePos, _direct, out hitInfo, forwardDis, detectLayerMask)) {
            float tmp = (hitInfo.point - rightEdgePos).sqrMagnitude;
            detectDis = tmp < detectDis ? tmp : detectDis;
        }
        if (Physics.Raycast(leftEdgePos, _direct, out hitInfo, forwardDis, detectLayerMask)) {
            float tmp = (hitInfo.point - leftEdgePos).sqrMagnitude;
            detectDis = tmp < detectDis ? tmp : detectDis;
        }

        return detectDis;
    }

    public static Vector3 GenerateRightVertVector(Vector3 _sourceVec) {
        // Rotates a vector 90° clockwise about Y as seen from above: (0,0,1) becomes (1,0,0),
        // which is to the right in Unity's axes.
        Vector3 vert = new Vector3(_sourceVec.z, _sourceVec.y, -_sourceVec.x);
        return vert;
    }

    public static Vector3 GenerateLeftVertVector(Vector3 _sourceVec) {
        Vector3 vert = new Vector3(-_sourceVec.z, _sourceVec.y, _sourceVec.x);
        return vert;
    }

    void OnCollisionEnter(Collision collision) {

        Debug.Log("AAAAAAAAAAAA" + Time.time);
        ContactPoint contact = collision.contacts[0];

        Vector3 hitDir = contact.point - transform.position;
        hitDir.y = 0;
        // The flattened contact direction rotated right gives the escape heading; for example, a
        // contact straight ahead sends the object off to its right.
        hitDir = GenerateRightVertVector(hitDir);

        TurnRight(hitDir);
    }
}
