/*
 * A FireTank whose only change is the string GetGunTransName returns.
 */
using UnityEngine;

public class Stug : FireTank
{
    protected override string GetGunTransName()
    {
        return  "cheshen" ;
    }
}
