/*
 * Adds nothing to FighterAircraft; all behaviour is inherited.
 */
using UnityEngine;

public class ME262 : FighterAircraft
{
}
