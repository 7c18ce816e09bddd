/*
 * A SimpleTank whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class Greyhound : SimpleTank
{
    protected override string GetGunTransName()
    {
        return "paoguan";
    }
}
