/*
 * A HeavyGun whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class Longtom : HeavyGun
{
    protected override string GetGunTransName()
    {
        return "Longtom_paoguan";
    }
}
