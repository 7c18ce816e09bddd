/*
 * A HeavyGun whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class Morser : HeavyGun
{
    protected override string GetGunTransName()
    {
        return "gun";
    }
}
