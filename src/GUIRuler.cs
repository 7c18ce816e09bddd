/*
 * Editor gizmo: a red wire sphere of radius size around this object.
 */
using UnityEngine;

public class GUIRuler : MonoBehaviour
{
	public float size;

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, size);
	}
}
