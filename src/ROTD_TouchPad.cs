using UnityEngine;

/// <summary>
/// Touch pad of the touch-pad sample; only its event kind is referred to, by TouchPadDelegate.
/// </summary>
public class ROTD_TouchPad : MonoBehaviour
{
    public enum TOUCH_EVENT
    {
    }
}
