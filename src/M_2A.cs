/*
 * A SimpleTank whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class M_2A : SimpleTank
{
    protected override string GetGunTransName()
    {
        return "paoguan";
    }
}
