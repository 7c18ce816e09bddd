/*
 * Runs a two-gun emplacement that shows only the gun on its facing side. ResetFaceDir picks that
 * gun and its two muzzles, which aiming and firing then read through curGun and the curFirePos
 * fields. Idle eases the gun back to rest and switches to attack once a target exists. Attack
 * checks the target, fires on the attack interval and aims. On death it announces the loss and
 * ends the death state at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bunker : DefenseUnit
{
	public GameObject leftGun;
	public GameObject rightGun;
	public Transform leftFirePos;
	public Transform leftFirePos2;
	public Transform rightFirePos;
	public Transform rightFirePos2;

	private Transform curGun;
	private Transform curFirePos;
	private Transform curFirePos2;
	private bool faceLeft;

	public override void ResetFaceDir(UnitDirection _faceDir)
	{
		if(_faceDir == UnitDirection.INIT)
		{
			Debug.LogError("Do not set init move direction ! You need not do this any more!");
			return;
		}
		
		faceDirection = _faceDir;
		
		// Any direction but INIT and LEFT counts as right-facing.
		faceLeft = faceDirection == UnitDirection.LEFT ? true : false;
		leftGun.SetActive( faceLeft );
		rightGun.SetActive( !faceLeft );
		
		curFirePos = faceLeft ? leftFirePos : rightFirePos;
		curFirePos2 = faceLeft ? leftFirePos2 : rightFirePos2;
		curGun = faceLeft ? leftGun.transform : rightGun.transform;
	}
	
	protected override UnitDirection GetFaceDirection()
	{
		return faceDirection;
	}
	
	protected override IEnumerator _Fire(int _fireCoroutineID)
	{
		attackerInfo.isCRI=IsCRI();
		
		bool isPlayedAudio = false;
		// The shake lasts the whole burst: for example, 4 bullets at 0.1 s apart give 0.4 s.
		iTween.ShakeScale(curGun.gameObject, iTween.Hash("x", 0.05F , "time", attackAttribute.bulletCountPerInterval*attackAttribute.sparkOneBulletInterval));
		bool choose1 = Random.Range(0, 100) < 50;
		int bulletIdx = 0;
		// Each pass fires from both muzzles, so 5 bullets give 2 passes. The coin flip above
		// decides which muzzle takes index i. A newer Fire call or a lost target ends the loop.
		for(int i=0;i < attackAttribute.bulletCountPerInterval/ 2;i++)
		{	
			if(fireCoroutineID!=_fireCoroutineID)
				break;

			if(target==null)
				break;
			
			Vector3 tarPoint=target.transform.position;
			tarPoint=DataUtil.GetSuitablePos(tarPoint);
			
			if(curFirePos!=null)
			{
				bulletIdx = choose1 ? i : i+1;
				BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ(curFirePos.position),DataUtil.GetVisableZ(tarPoint) , attackerInfo,target,bulletIdx);
			}
			
			if(curFirePos2!=null)
			{
				bulletIdx =  choose1 ? i+1 : i;
				BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ(curFirePos2.position),DataUtil.GetVisableZ(tarPoint) , attackerInfo,target,bulletIdx);
			}

			if (isPlayedAudio == false)
			{
				isPlayedAudio = true;
				UnitsAudioHelper.PlayClip(unitCode,curPosition,SoundType.fire);
				
			}

			yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
		}
	}
	
	void GunAimTarget()
	{
		if(target!=null)
		{
				Vector3 tarPos=target.transform.position;
				// This is the angle to the target in degrees. A left-facing gun adds 180 so its
				// rest pose is zero, and the angle is then folded into 0 to 360.
				float rotZ = Mathf.Atan2(tarPos.y - curGun.position.y,tarPos.x - curGun.position.x) ;
				
				rotZ *= Mathf.Rad2Deg;
				if(faceLeft)
				{
					rotZ+=180f;
				}
				while(rotZ<0)
					rotZ += 360f;
				rotZ%=360f;
				
				// This clamps the angle to the gun's arc: 0 to 60 or 348 to 360 facing left, 0 to
				// 12 or 300 to 360 facing right. For example, a right-facing gun with a target
				// straight below gets 270, which is clamped to 300.
				if(faceLeft)
				{
					if(rotZ>60&&rotZ<=180)
						rotZ=60;
					else if(rotZ<348 && rotZ > 180)
						rotZ=348;
				}
				else
				{
					if(rotZ>12&&rotZ<=180)
						rotZ=12;
					else if(rotZ<300 && rotZ > 180)
						rotZ=300;	
				}
				
				Quaternion newQ = Quaternion.AngleAxis (rotZ, curGun.forward);
				curGun.rotation = Quaternion.Lerp(curGun.rotation,newQ,Time.deltaTime);
				
		}
	}
	
	void RotateGunBack()
	{
		if(curGun.rotation!=Quaternion.identity)
		{
			curGun.rotation = Quaternion.Lerp(curGun.rotation,Quaternion.identity,Time.deltaTime);
		}
	}
	


	public override void StartIdle ()
	{
		PreEnterIdle ();
		ResetDefaultMoveDir();
	}
	
	public override void IdleProgress ()
	{
		RotateGunBack();
		
		if(isONA)
		{
			return;
		}
		
		if(target!=null)
		{
			StartAttack(target);
			return;
		}
	}
	
	public override void EndIdle ()
	{
	}
	
	public override void StartAttack (BasicUnit _tar)
	{
		PreEnterAttack(_tar);
	}
	
	public override void AttackProgress ()
	{
		if(target==null || target.Health < float.Epsilon)
		{
			TarDestroyWhenAtk();
			return;
		}
		
		// Range is rechecked only every confirmTargetInterval seconds and never when isONA is set.
		// Aiming runs last, after the target has passed these checks.
		if(isONA==false && Time.time - lastConfirmTargetTime > EtceteraValue.confirmTargetInterval)
		{
		
			if(!IsTargetInAttackRange(target) )
			{
				TarOutAtkRangeWhenAtk();
				return;
			}
		}
		if(Time.time-lastAttackTime>attackInterval)
		{
			Fire(target);
		}
		
		GunAimTarget();
	}
	
	public override void EndAttack ()
	{
		target=null;
	}
	
	public override void StartDie ()
	{
		PreEnterDie();
		// The explosion is offset toward negative z, and EndDie runs at once.
		UnitsAudioHelper.PlayClip(unitCode,_transform.position,SoundType.expl);
		Messenger<string, bool>.Broadcast(EGameMessage.TowerDeadEvent.ToString(), this.gameObject.name, IsA);
		ExplosionManager.instance.MakeExpEffect(ExplosionType.BZB,_transform.position+Vector3.back,_transform.rotation);
		EndDie();
	}
	
	public override void DieProgress ()
	{
	}
	
	public override void EndDie ()
	{
		PreExitDie();
		
	}
}
