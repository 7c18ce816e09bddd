/*
 * A SimpleTank whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class SuperPershing : SimpleTank
{
    protected override string GetGunTransName()
    {
        return "super_paoguan";
    }
}
