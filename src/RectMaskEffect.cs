using UnityEngine;

/// <summary>
/// Rectangular mask over a progress sprite, such as the engineer's mine-building bar.
/// </summary>
public class RectMaskEffect : MonoBehaviour
{
}
