/*
 * Adds nothing to B25; all behaviour is inherited from that class.
 */
using UnityEngine;

public class HE111 : B25
{
}
