/*
 * A SimpleTank whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class MAUS : SimpleTank
{
    protected override string GetGunTransName()
    {
        return "gun";
    }

}
