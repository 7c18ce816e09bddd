/*
 * Declares a class whose only member is an empty static constructor.
 */
using UnityEngine;

public class KKKKKKKKKK {
	static KKKKKKKKKK()
	{
	}
}
