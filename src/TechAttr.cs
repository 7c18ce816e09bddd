/*
 * A ScriptableObject asset holding three serialized arrays of _UnitTech entries.
 */
using UnityEngine;

public class TechAttr : ScriptableObject
{
	public _UnitTech[] tech_USA;
	public _UnitTech[] tech_UK;
	public _UnitTech[] tech_DE;
}
