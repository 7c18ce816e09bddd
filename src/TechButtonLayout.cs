/*
 * Spaces four tech buttons symmetrically around world x = 0 and shrinks the gap between them when
 * the row would not fit between the two boundary transforms. The padding is 20 on a pad device and
 * 40 otherwise.
 */
using UnityEngine;

public class TechButtonLayout : MonoBehaviour
{
    public Transform leftBoundary, rightBoundary;
    public Transform t1, t2, t3, t4;

    float maxDis = 25f;
    float itemWidth = 101f;
    float paddingSpace = 20f;//免费升级button

    void Awake()
    {
        //平板
        if (GameController.Instance.deviceModel == DeviceModel.Pad)
        {
            this.paddingSpace = 20f;
        }
        else//手机
        {
            this.paddingSpace = 40f;
        }
    }

    void Start()
    {
        float disWidth = Mathf.Abs(rightBoundary.position.x - leftBoundary.position.x);
        // Example: a boundary width of 500 with padding 40 gives 75 + 484 + 40 = 599 > 500, so the
        // gap becomes (500 - 404 - 40) / 3 ≈ 18.67. A negative result is clamped to 0 below.
        if (maxDis * 3 + 484f + paddingSpace > disWidth)
        {
            maxDis = (disWidth - 4 * itemWidth - paddingSpace) / 3;
        }
        maxDis = maxDis < 0 ? 0 : maxDis;
        Vector3 t2Pos = t2.position;
        // With a gap of 25 and width 101, t2 lands at -63 and t3 at 63, then t1 at -189 and t4 at
        // 189.
        t2Pos.x = -maxDis / 2 - itemWidth / 2;
        Vector3 t3Pos = t3.position;
        t3Pos.x = maxDis / 2 + itemWidth / 2;
        Vector3 t1Pos = t1.position;
        t1Pos.x = t2Pos.x - itemWidth - maxDis;
        Vector3 t4Pos = t4.position;
        t4Pos.x = t3Pos.x + itemWidth + maxDis;

        t1.position = t1Pos;
        t2.position = t2Pos;
        t3.position = t3Pos;
        t4.position = t4Pos;
    }
}
