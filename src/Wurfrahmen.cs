/*
 * Fires a rocket salvo from three muzzles that follow the animated gun sprites. _Fire starts the
 * fire animation and at once schedules one _FireEffect per bullet, cycling through the muzzles.
 * Each effect waits its frame delay and fires only if the animation is still running. StartAttack
 * cancels pending effects and plays the ready animation forward.
 */
using UnityEngine;
using System.Collections;

public class Wurfrahmen : GunRotatableTank
{
	public Transform firePos1; //Position to draw bullet
	public Transform firePos2; //Position to draw bullet
	public Transform firePos3; //Position to draw bullet
	
	protected override void ManagerFirePos()
	{
		// Parenting each muzzle to its sprite part makes it move with its barrel.
		firePos1.parent=_anim.GetSpriteTransform("gun");
		firePos2.parent=_anim.GetSpriteTransform("gun_01");
		firePos3.parent=_anim.GetSpriteTransform("gun_02");
		firePos1.localRotation=Quaternion.identity;
		firePos2.localRotation=Quaternion.identity;
		firePos3.localRotation=Quaternion.identity;
		
	}
	
	#region fire
	protected override IEnumerator _Fire(int _fireCoroutineID)
	{

		attackerInfo.isCRI=IsCRI();
		float animFrameTime=1f/_anim["fire"].fps;
		int temp=0;
		
		_anim["fire"].time=0;
		AnimationPlay("fire");
		
		for(int i=0;i<attackAttribute.bulletCountPerInterval;i++)
		{
			if(fireCoroutineID!=_fireCoroutineID)
				break;
			if(target==null)
				break;
			
			// temp runs 1, 2, 0, so bullets cycle through firePos1, 2 and 3 with delays of 1, 3
			// and 5 frames. At 10 fps, bullet 3 leaves firePos1 at 0.1 s, together with bullet 0.
			temp++;
			temp%=3;
			if(temp==0)
			{
				StartCoroutine(_FireEffect(animFrameTime*5, firePos3, i));
			}
			else if(temp==1)
			{
				StartCoroutine(_FireEffect(animFrameTime*1, firePos1, i));
			}
			else
			{	
				StartCoroutine(_FireEffect(animFrameTime*3, firePos2, i));
			}
			
			
		}
		
		yield return null;
	}

	IEnumerator _FireEffect(float _delay, Transform _firePos, int _idx)
	{
		yield return new WaitForSeconds(_delay);
		if(target!=null&&_firePos!=null&&_anim.IsPlaying("fire"))
		{
			Vector3 tarPoint=target.transform.position;
			// The aim point scatters within a 75-unit circle around the target.
			Vector2 randomArea=Random.insideUnitCircle*75f;
			tarPoint.y+=randomArea.y;
			tarPoint.x+=randomArea.x;
		
			tarPoint=DataUtil.GetSuitablePos(tarPoint);
		
			BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ(_firePos.position),DataUtil.GetVisableZ(tarPoint) , attackerInfo,target,_idx);
			UnitsAudioHelper.PlayClip(unitCode,curPosition,SoundType.fire);
		}
	}
	#endregion
	
	public override void StartAttack(BasicUnit _tar)
	{
		StopAllCoroutines();
		PreEnterAttack(_tar);
		
		// ready only needs its speed set forward, and readyReverse is crossfaded back to ready.
		// Both cases return before ClampForever is set.
		if(animState==AnimState.ready)
		{
			_anim["ready"].speed=1;
			return;
		}
		else if(animState==AnimState.readyReverse)
		{
			_anim["ready"].speed=1;
			AnimationCrossFade("ready");
			return;
		}
		else
		{
			if(animState!=AnimState.fire)
			{
				_anim["ready"].speed=1;
				AnimationPlay("ready");
			}
		
		}
		
		_anim["fire"].wrapMode=WrapMode.ClampForever;
		
	}
}
