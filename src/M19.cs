/*
 * A FLAK whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class M19 : FLAK
{
    protected override string GetGunTransName()
    {
        return "paoguan";
    }
}
