/*
 * Restarts the "fire" clip from time 0 with clamped wrap only when it is not already playing, and
 * always returns the clip length.
 */
using UnityEngine;

public class FireGunnerAnimController : WithReadySoldierAnimController {

	public override float Fire(){
		
		if(!boneAnim.IsPlaying ("fire")){
			boneAnim["fire"].wrapMode = UnityEngine.WrapMode.ClampForever;
			boneAnim["fire"].time = 0;
			boneAnim.Play ("fire");
		}
		return boneAnim["fire"].length;
	}

}
