/*
 * A Sniper adds no behaviour of its own and fires exactly like a RifleMan.
 */
using UnityEngine;

public class Sniper : RifleMan
{
}
