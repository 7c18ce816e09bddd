using UnityEngine;

/// <summary>
/// Trigger at a unit's build spot. IsDetected is true while anything stands in it, so SkillMgr
/// greys the build buttons out.
/// </summary>
public class buildDetector : MonoBehaviour
{
    public bool IsDetected
    {
        get
        {
            return detectedCnt > 0;
        }
    }

    /// <summary>
    /// Counts the colliders inside, so one leaving does not clear another still standing there.
    /// </summary>
    private int detectedCnt = 0;

    void Awake()
    {
        Collider collider = GetComponent<Collider>();
        if (collider != null)
        {
            collider.isTrigger = true;
        }
    }

    /// <summary>
    /// The unit carrying the detector stands in it too and is not counted.
    /// </summary>
    bool IsOwner(Collider other)
    {
        return transform.IsChildOf(other.transform);
    }

    void OnDisable()
    {
        detectedCnt = 0;
    }

    void OnTriggerEnter(Collider other)
    {
        if (IsOwner(other))
        {
            return;
        }
        detectedCnt++;
    }

    void OnTriggerExit(Collider other)
    {
        if (!IsOwner(other) && detectedCnt > 0)
        {
            detectedCnt--;
        }
    }
}
