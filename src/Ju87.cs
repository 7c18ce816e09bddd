/*
 * Adds nothing to SB2U, so it runs the same bomb run defined there.
 */
using UnityEngine;

public class Ju87 : SB2U
{
}
