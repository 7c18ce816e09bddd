using UnityEngine;

/// <summary>
/// Marks a unit's shadow child; GeneralUnit adds it once the shadow has been found.
/// </summary>
public class ShadowControl : MonoBehaviour
{
}
