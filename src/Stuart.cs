/*
 * A FireTank whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class Stuart : FireTank
{
    protected override string GetGunTransName()
    {
        return  "Stuart_paota";
    }
}
