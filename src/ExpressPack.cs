/*
 * Plain data holder pairing a float time with an Expression.
 */
using UnityEngine;

internal class ExpressPack
{
	public float time;

	public Expression expression;
}
