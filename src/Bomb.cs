/*
 * Drives a pooled bomb dropped by a unit. Init sets a fixed downward speed, plus a sideways drift
 * taken from the owner's facing and speed. Update moves the bomb each frame until it drops below
 * the target point's y. Explode then spawns an effect, hits each enemy-pool unit inside the
 * owner's hit range and returns the object to the pool. Init must run after each spawn, because
 * Update does nothing while isMoving is false.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bomb : MonoBehaviour
{
    public const float horiSpeedRatio = 0.5f;
    public const int bombDropSpeed = 100;

    private Transform _transform;

	private Vector3 tarPoint;
	private bool isMoving;
	private bool isExploded;
	private Vector3 speedVec;

	private BasicUnit onwerUnit;
	private AttackerInfo2D attackInfo;
	private bool isA;

    private void Awake()
    {
		_transform = transform;
    }

    public void Init(Vector3 _tarPoint, UnitDirection _dir, BasicUnit _ownerUnit)
    {
		isMoving = true;
		isExploded = false;
		tarPoint = _tarPoint;

		speedVec = Vector3.zero;
		speedVec.y = -bombDropSpeed;	

		// Any direction other than LEFT or RIGHT leaves x at 0, so the bomb falls straight down.
		if (_dir == UnitDirection.LEFT)
		{
			speedVec.x = -_ownerUnit.Speed * horiSpeedRatio;
		}
		else if (_dir == UnitDirection.RIGHT)
		{
			speedVec.x = _ownerUnit.Speed * horiSpeedRatio;
		}
		onwerUnit = _ownerUnit;
		isA = onwerUnit.IsA;
		attackInfo = onwerUnit.AttackerInfo;
    }


	private void Explode()
	{

		isMoving = false;
		isExploded = true;
		ExplosionManager.instance.MakeExpEffect(ExplosionType.BZD, _transform.position, Quaternion.identity);

		// A bomb dropped by side A searches pool B, and a bomb from side B searches pool A.
		Dictionary<string, BasicUnit> tempDic = isA ? UnitManager2D.Instance.ObjectPoolB : UnitManager2D.Instance.ObjectPoolA;

        Vector3 pos = _transform.position;
        float boomRangeSqr = this.attackInfo.GetSqrHitRange();
		foreach (BasicUnit curTarget in tempDic.Values)
		{
            if (curTarget == null)
			{
				continue;
			}

			// Squared distances avoid a square root. Because the comparison is strict, a unit
			// exactly at the range edge is not hit.
			if ((curTarget.transform.position - pos).sqrMagnitude < boomRangeSqr)
			{
                curTarget.BeAttack(attackInfo);                
            }
		}
		ObjectPoolManager.destroyPooled(gameObject);
	}

    private void Update()
    {
		if (!isMoving)
		{
			return;
		}
		_transform.Translate(speedVec * Time.deltaTime);

		// Explode also clears isMoving, so after one explosion Update returns early until Init is
		// called again.
		if (!isExploded)
		{
			if (_transform.position.y < tarPoint.y)
			{
				Explode();			
			}
		}
    }
}
