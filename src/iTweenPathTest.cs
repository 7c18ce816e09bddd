/*
 * In the editor gizmo pass, builds and draws a three-point arc from nodes[0] to nodes[2]. The
 * middle point sits 60% of the way along and is raised by a fifth of the distance.
 */
using UnityEngine;

public class iTweenPathTest : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
		iTween.DrawPath(_path);
	}

    public Transform[] nodes;
    public Vector3[] _path = new Vector3[3];
   void OnDrawGizmos()
   {
       if (nodes == null || _path == null)
       {
           return;
       }
      
       Vector3 start = nodes[0].position;
       Vector3 end = nodes[2].position;
       Vector3 dir = end - start;

       float dis = dir.magnitude;
	   float echo = dis * 0.2f;
 
       dir.Normalize();
       // Example: start (0,0,0) and end (10,0,0) give a middle point of (6,2,0).
       Vector3 albow = start + dir * dis * 0.6f;
	   albow.y += echo;
	   _path = new Vector3[3];
	   _path[0] = start;
	   _path[1] = albow;
	   _path[2] = end;
       if (_path != null)
	   {
	       iTween.DrawPath(_path);
	   }
   }
	
	// Update is called once per frame
	void Update () {
		
	}
}
