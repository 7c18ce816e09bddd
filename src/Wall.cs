/*
 * Draws a gray editor cube sized to its collider and destroys every object entering its trigger.
 */
using UnityEngine;

/// <summary>
/// 设置超出存活场景之外的物体的存活范围
/// </summary>
public class Wall : MonoBehaviour {


	void OnDrawGizmos()	{				
		Gizmos.color = Color.gray;  
		Gizmos.DrawCube(transform.position, collider.bounds.size); 
	}
	
	
	void OnTriggerEnter(Collider other)
	{		
		Destroy( other.gameObject );
	}
	
	
	

}
