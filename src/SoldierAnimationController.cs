/*
 * Base soldier animation controller that drives a SmoothMoves BoneAnimation. Its virtual members
 * are no-ops that subclasses override per soldier type.
 */
using UnityEngine;
using SmoothMoves;
using System;

public class SoldierAnimationController : MonoBehaviour {
	[SerializeField]
	protected BoneAnimation boneAnim;
	protected System.Random random;
	
	void Awake(){
		// Seeding with the instance ID gives each object its own random sequence.
		random = new System.Random(gameObject.GetInstanceID());
	}

	void Start () {
		boneAnim["stand1"].wrapMode = WrapMode.Loop;
	}

	public void SetAutomatically(bool _isPlayAutomatically){
		boneAnim.playAutomatically = _isPlayAutomatically;
	}
	
	public virtual void ResetRunAnimSpeed(float _speed){
		foreach(AnimationStateSM ani in boneAnim){
			if(ani.name == "run"){
				// A NaN speed is ignored, so the run clip keeps its previous speed.
				if(float.IsNaN(_speed)){
					continue;
				}
				ani.speed = _speed;
			}
		}
	}
	
	public virtual float Fire(){return 0f;}
	public virtual bool IsFiring(){return false;}
	public virtual void CrossFadeToStand(){}
	public virtual void CrossFadeToRun(){}
	public virtual void ReadyToAttack(){}
	public virtual float DestroyAnim(){return 0f;}
	public virtual void StopAllAnim(){}
	public virtual void Regression(){}
}
