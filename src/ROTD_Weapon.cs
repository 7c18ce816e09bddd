using UnityEngine;

/// <summary>
/// Weapon of the touch-pad sample; only its weapon kind is referred to, by
/// ROTD_WeaponProperties and ROTD_WeaponUpgrade.
/// </summary>
public class ROTD_Weapon : MonoBehaviour
{
    public enum WEAPON_TYPE
    {
    }
}
