/*
 * Moves this object along a ballistic arc from trans_start to trans_end at launch speed V under
 * gravity g. Init solves the launch angles once through computer_xyz_speed and stores the velocity
 * components. Update then places the object with the closed-form projectile equations at the
 * elapsed time, until it passes the target. V and g are static, so set_speed changes the speed for
 * every instance.
 */
using UnityEngine;

public class fire_anyway : MonoBehaviour 
{
	public Transform trans_start;
	public Transform trans_end;
	
	private Vector3 pos_start = Vector3.zero;
	private Vector3 pos_target = Vector3.zero;
	
	private Vector3 pos;
	private float Vx;
	private float Vy;
	private float Vz;
	private float time;
	private bool isMoving;
	private Vector3 initDir;
	
	static float V = 120;              /* V:飞行初速度                 */
	static float g = -12.8f;            /* g:重力加速度                 */
	void Start () 
	{
		pos_start = trans_start.position;
		pos_target = trans_end.position;
		isMoving = false;
		
		transform.position = pos_start;
		Init(pos_start, pos_target);
	}
	
	public void Init(Vector3 _start, Vector3 _end)
	{
		initDir = _end - _start;
		computer_xyz_speed(_start, _end);
		isMoving = true;	
		
	}
	
	public void computer_xyz_speed(Vector3 _start, Vector3 _end )
	{	
	   	float Ax,By;               /*cosa,cosb                     */
	   	float a = 0;               /* a:x轴投射角   toward z   */
		float b = 0;               /* b:y轴投射角   toward x   */
	   	
		float distance_x;          /*目标与基地的(绝对)位置          */
		float distance_y;
		float distance_z;
		
		int x=1;                   /*坐标系方向                   */
		int y = 1;
		int z = 1;
	
		distance_x = _end.x - _start.x;
	   	distance_y = _end.y - _start.y;
	   	distance_z = _end.z - _start.z;
	   	
		// The distances are made absolute and their signs are kept in x, y and z. The angle math
		// then works in one quadrant, and the signs are put back on the velocity components.
		if (distance_x < 0)
	   	{
	   		x = -1;
	   		distance_x = -distance_x;
	   		
	   	}
	   	
	  	if (distance_y < 0)
	   	{
	   		y = -1;
	   		distance_y = -distance_y;
	   	}
	   	
	  	if (distance_z < 0)
	   	{
	   		z = -1;
	  		distance_z = -distance_z;
	   	}
	   	
	   	float temp1 = distance_x * distance_x + distance_z * distance_z;
	   	float temp2 = Mathf.Sqrt(temp1);
	   	// Since g is negative, the gravity term raises Ax for a target above and lowers it for a
	   	// target below. A magnitude over 1 means the target is out of reach at speed V.
	   	if (y > 0) 
		{
	   		Ax = (distance_y - temp1 * g / (V * V)) / Mathf.Sqrt(temp1 + distance_y * distance_y);
		}
		else 
		{
			Ax = (distance_y + temp1 * g / (V * V)) / Mathf.Sqrt(temp1 + distance_y * distance_y);
		
		}
	
		if (Mathf.Abs(Ax) > 1)
		{
	   		Debug.Log("No solustion !"); 
	   		// Out of reach: returns with Vx, Vy and Vz unchanged.
	   		return;
		}
		
		By = distance_y / temp2;
		a = (Mathf.Asin(Ax) + Mathf.Atan(By)) * 0.5f;
		
		// Both distances are absolute, so b lies between 0 and π/2.
		b = Mathf.Atan(distance_z / distance_x);
		
		// Example: with V 120, a at 30 degrees and b at 0, Vxy ≈ 103.9, so Vx = ±103.9, Vy = ±60
		// and Vz = 0.
		float Vxy = V * Mathf.Cos(a);
	
		Vx =  x * Vxy * Mathf.Cos(b);
		Vy =  y * V * Mathf.Sin(a);
		Vz =  z * Vxy * Mathf.Sin(b);
   }
	
	void Update () 
	{
		if (!isMoving) 
		{
			return;
		}
		
		pos.y = pos_start.y + (Vy * time + + 0.5f * (g) * time * time);
		pos.x = pos_start.x + Vx * time;
		pos.z = pos_start.z + Vz * time;
		transform.position = pos;
		
		Vector3 dir = pos_target - pos;
		// A negative dot product means the object has crossed the plane through the target that is
		// perpendicular to the launch direction, and the flight stops.
		if (Vector3.Dot(initDir, dir) < 0)
		{
			isMoving = false;
		}
			
		time += Time.deltaTime;
	}
	
	public static void set_speed(float speed)
	{
		V = speed;
	}
	
	public static float computer_a(Vector3 _start, Vector3 _end)
	{
	   	float Ax,By;               /*cosa,cosb                     */
	   	float a = 0;               /* a:x轴投射角   toward z   */
	   	float distance_x;          /*目标与基地的(绝对)位置          */
		float distance_y;
		float distance_z;

		distance_x = _end.x - _start.x;
	   	distance_y = _end.y - _start.y;
	   	distance_z = _end.z - _start.z;
	   	
		if (distance_x < 0)
		{
			distance_x = -distance_x;
		}
		       	
	  	if (distance_y < 0)
		{
			distance_y = -distance_y;
		}	
		
	  	if (distance_z < 0)
		{
	  		distance_z = -distance_z;
		}

	   	float xz_squre = distance_x * distance_x + distance_z * distance_z;
	   	float xz = Mathf.Sqrt(xz_squre);
	   	
		Ax = (distance_y - xz_squre * (g) / (V * V)) / Mathf.Sqrt(xz_squre + distance_y * distance_y);
		
		if (Mathf.Abs(Ax) > 1)
		{
	   		Debug.Log("No solustion !"); 
	   		return 0;
		}
		
		By = distance_y / xz;
		a = (Mathf.Asin(Ax) + Mathf.Atan(By)) * 0.5f;
		return a;
	}
	
	public static float computer_b(Vector3 _start, Vector3 _end)
	{
		float b = 0;  
		
	   	float distance_x;          /*目标与基地的(绝对)位置          */
		float distance_z;

		distance_x = _end.x - _start.x;
	   	distance_z = _end.z - _start.z;
		
		// Unlike computer_xyz_speed, the distances keep their signs here, so b lies between -π/2
		// and π/2.
		b = Mathf.Atan(distance_z / distance_x);

		return b;
	}
}
