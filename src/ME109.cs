/*
 * Adds nothing to P51, so it fires the same strafing burst.
 */
using UnityEngine;

public class ME109 : P51
{
}
