/*
 * Pops a pooled icon that rises 15 units per second while fading in, then returns to the pool
 * after one second.
 */
using UnityEngine;

public class RecoverHealthIcon : MonoBehaviour {
	
	private PackedSprite sprite = null;//自己
	private float stepper = 0;
	
	private Color tmpColor;
	private Vector3 tmpVec;
	
	private static float speed = 2f;
	
	private bool isMoving = false;

	void Awake () {
		isMoving = false;
		tmpColor = new Color(255, 255, 255, 0);
		sprite = gameObject.GetComponent<PackedSprite>();
		sprite.SetColor(tmpColor);
	}
	

	public void Init(Vector3 startPos)
	{
		transform.position = startPos;
		tmpColor = new Color(255, 255, 255, 0);
		sprite.SetColor(tmpColor);
		// Alpha starts at -0.5 and climbs 2 per second, so it stays at or below 0 for the first
		// quarter second and reaches 1.5 at the one-second mark.
		stepper = -0.5f;

		// Cancelling first means a reused icon gets its full second before CompletePop.
		if (IsInvoking("CompletePop"))
		{
			CancelInvoke("CompletePop");
		}

		Invoke("CompletePop", 1f);
		
		isMoving = true;
	}
	
	void Update () {
		if(!isMoving)
		{
			return;	
		}
		
		isMoving = true;
		
		stepper += Time.deltaTime * speed;
		
		tmpColor.a = stepper;
		
		sprite.SetColor(tmpColor);
		
		tmpVec = transform.position;
		tmpVec.y += Time.deltaTime * 15;
		transform.position = tmpVec;
	}

	void CompletePop()
	{
		isMoving = false;
		sprite.SetColor(new Color(255, 255, 255, 0));
		ObjectPoolManager.destroyPooled(gameObject);
	}

}
