/*
 * ScriptableObject asset describing one extra property: its type, value, cost and coin type.
 */
using UnityEngine;

public class ExtProp : ScriptableObject 
{
	public ExtPropType _type;
	public float _value;
	public int _cost;		//cost表示的是升级前的值.
	public CoinType coinType;
}
