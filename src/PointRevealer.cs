/*
 * Pooled fog-of-war revealer. StartWork turns on the FOWRevealer with the given range, starts
 * sliding left at 1000 units per second after _time, and after 2×_time turns it off and returns
 * the object to the pool.
 */
using UnityEngine;

public class PointRevealer : MonoBehaviour
{
	private FOWRevealer fowRevealer = null;
	private bool isWorking = false;
	private bool isMoving = false;
	
	void Awake()
	{
		fowRevealer = gameObject.GetComponent<FOWRevealer>();
	}

	public void StartWork(float _time,Vector2 _range)
	{
		// A second call while active is ignored, so its timers and range do not overlap the first.
		if (isWorking)
		{
			return ;
		}
		isWorking = true;
		fowRevealer.enabled = true;
		fowRevealer.range.x = _range.x;
		fowRevealer.range.y = _range.y;
		// With _time 1.5, movement starts at 1.5 s and the object is pooled at 3 s.
		Invoke("BeginMoveBack", _time);
		Invoke("StopWork", 2f * _time);
	}

	public void StopWork()
	{
		// Movement stops even if the revealer was not working, so the move flag never outlives the
		// work.
		isMoving = false;
		if (!isWorking)
		{
			return ;
		}
		isWorking = false;
		fowRevealer.enabled = false;
		fowRevealer.range.x = 0f;
		fowRevealer.range.y = 0f;
		ObjectPoolManager.destroyPooled(gameObject);
	}

	void BeginMoveBack()
	{
		isMoving = true;
	}

	void Update()
	{
		if (isMoving)
		{
			// Moves 1000 units per second along local left, so the speed is frame-rate
			// independent.
			transform.Translate(Vector3.left * 1000f * Time.deltaTime);
		}
	}
}
