/*
 * A flamethrower rifleman keeps a single looping flame particle system aimed at its target. Each
 * shot spawns an invisible flame detector. StartAttack lights the flame, AttackProgress and
 * SearchTarget re-aim it, and EndAttack or StartDie stops it and clears it 0.8 s later.
 */
using UnityEngine;
using System.Collections;

public class FireGunner : RifleMan
{
	/// <summary>
	/// The flame is created lazily on the first FlameOn and is reused after that.
	/// </summary>
	ParticleSystem myFlame;
	/// <summary>
	/// This is the flame travel speed used to size particle lifetime to the target distance.
	/// </summary>
	float fVel = 500;
	protected override IEnumerator _FireEffect(float _delay,AttackerInfo2D atkInfo,int _idx)
	{
		yield return new WaitForSeconds(_delay);
		if(curState != UnitState.Die && animController.IsFiring() && target!=null)
		{
			Vector3 tarPoint = target.transform.position;	

			// The detector goes straight to the target's position, with no GetSuitablePos
			// adjustment.
			BulletMgr2D.instance.MakeFlameDetector(DataUtil.GetVisableZ( myFirePos.position), DataUtil.GetVisableZ( tarPoint),atkInfo);
		}
	}

	void FlameOn(Vector3 tarPos)
	{
		// Cancels a ClearFlame still pending from an earlier FlameOff, so the restarted flame is
		// not wiped.
		CancelInvoke ();
		Vector3 ds = tarPos - myFirePos.position;
		float ag = Mathf.Atan2 (tarPos.y - myFirePos.position.y, tarPos.x - myFirePos.position.x);
		ds.z = 0;
		// Lifetime is the distance divided by 500 plus 0.1. A target 200 units away gives 0.5 s.
		float t = ds.magnitude / fVel + 0.1f;
		if (myFlame == null) 
			myFlame = BulletMgr2D.instance.MakeFlame(DataUtil.GetVisableZ( myFirePos.position), ag);
		myFlame.startLifetime = t;
		myFlame.Play ();
		UnitsAudioHelper.PlayClip (unitCode,curPosition,SoundType.fire);
	}

	void ResetFlame(Vector3 tarPos)
	{
		// Does nothing until FlameOn has created the flame.
		if (myFlame == null)
			return;
		Vector3 ds = tarPos - myFirePos.position;
		float ag = Mathf.Atan2 (tarPos.y - myFirePos.position.y, tarPos.x - myFirePos.position.x);
		ds.z = 0;
		float t = ds.magnitude / fVel + 0.1f;
		// Converts Atan2 radians to degrees around the z axis to point the flame at the target.
		myFlame.transform.rotation = Quaternion.AngleAxis (ag*180/3.1415f ,Vector3.forward);
		myFlame.startLifetime = t;
	}

	void FlameOff()
	{
		if (myFlame != null) {
			myFlame.Stop ();
			// Clears the particles after 0.8 s, giving emitted particles time to finish.
			Invoke ("ClearFlame", 0.8f);
		}
	}

	void ClearFlame()
	{
		myFlame.Clear ();
	}


	public override void StartAttack (BasicUnit _tar)
	{
		base.StartAttack (_tar);
		FlameOn (DataUtil.GetVisableZ (_tar.transform.position));
	}

	public override void AttackProgress ()
	{
		base.AttackProgress ();
		if (myFlame != null) {
			myFlame.transform.position = DataUtil.GetVisableZ( myFirePos.position);
			// Re-aiming every frame keeps the flame on a moving target.
			if(target != null)
			ResetFlame(target.transform.position);
		}
	}

	public override void EndAttack ()
	{
		FlameOff ();
		base.EndAttack ();
	}

	public override void StartDie ()
	{
		FlameOff ();
		base.StartDie ();
	}

	public override BasicUnit SearchTarget ()
	{
		BasicUnit tarUnit = base.SearchTarget ();
		if (tarUnit != null) {
			// A newly found target re-aims the flame immediately.
			ResetFlame(DataUtil.GetVisableZ(tarUnit.transform.position));
		}
		return tarUnit;
	}
}
