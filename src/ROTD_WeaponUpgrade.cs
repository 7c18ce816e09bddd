/*
 * Serializable data that pairs a total kill threshold with a weapon type.
 */
using UnityEngine;
using System;

[Serializable]
public class ROTD_WeaponUpgrade {
    public int totalKillThreshold;

    public ROTD_Weapon.WEAPON_TYPE weaponType;
}
