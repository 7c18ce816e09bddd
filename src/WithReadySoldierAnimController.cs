/*
 * Before attacking it stops run and "stand", then plays "ready" once from the start unless "fire"
 * is playing.
 */
using UnityEngine;

public class WithReadySoldierAnimController : RifleManAnimController {
		
	public override void ReadyToAttack(){
		boneAnim.Stop ("run");
		boneAnim.Stop ("stand");
		if(!boneAnim.IsPlaying("fire")){
			boneAnim.wrapMode = UnityEngine.WrapMode.Once;
			boneAnim["ready"].wrapMode = UnityEngine.WrapMode.Once;
			boneAnim["ready"].time = 0;
			boneAnim.CrossFade("ready");
		}
	}

}
