/*
 * A SimpleTank whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class T95 : SimpleTank
{
    protected override string GetGunTransName()
    {
        return "T95_paoguan";
    }
}
