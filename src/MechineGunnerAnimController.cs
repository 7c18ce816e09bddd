/*
 * While dying, two bones are hidden and "dead1" plays once; Regression shows those bones again.
 */
using UnityEngine;

public class MechineGunnerAnimController : WithReadySoldierAnimController {
	public override float DestroyAnim(){
		boneAnim.HideBone("buletsss",true);
		boneAnim.HideBone("Treangle",true);
		boneAnim["dead1"].wrapMode = UnityEngine.WrapMode.Once;
		boneAnim.CrossFade("dead1");
		return boneAnim["dead1"].length;
	}
	
	public override void Regression(){
		boneAnim.HideBone("buletsss",false);
		boneAnim.HideBone("Treangle",false);
	}
}
