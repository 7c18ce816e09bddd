/*
 * Adds nothing to FighterAircraft; all behaviour is inherited.
 */
using UnityEngine;

public class P47 : FighterAircraft
{
}
