/*
 * Serializable data that pairs a weapon type with a damage value and a location.
 */
using UnityEngine;
using System;

[Serializable]
public class ROTD_WeaponProperties {
    public ROTD_Weapon.WEAPON_TYPE weaponType;

    public float damage;

    public Vector3 location;
}
