/*
 * Drives one step of a chained on-screen guide by listening for the "GuideStep" broadcast. When
 * the broadcast name equals stepName, the component activates. It shows its text, starts its
 * animation and moves itself and its children into the "Guide" layer. It blocks map dragging and
 * tapping, and waits for a tap on its button, or for the "MissionFinded" message if it has no
 * button. Finishing stops the animation and broadcasts nextStep after delayTime, which activates
 * the next GuideButton. Any other step name broadcast while this one is active undoes its changes.
 */
using UnityEngine;

public class GuideButton:MonoBehaviour
{
	Transform[] children;
	public GuideAnim guideAnim;
	public float delayTime=1;
	public SpriteText guideText;
	public string stepName;
	public UIButton button;
	public string nextStep;
	void Awake(){
		if(this.guideText!=null){
			this.guideText.Hide(true);
		}
		// Cached once, and it includes this object's own transform; children that are inactive at
		// Awake are not collected, so their layer is never switched.
		children=GetComponentsInChildren<Transform>();
		Messenger<string>.AddListener("GuideStep",this.GuideStep);
	}
	void OnDestroy(){
		Messenger<string>.RemoveListener("GuideStep",this.GuideStep);
	}
	void NextStep(){
		if(!string.IsNullOrEmpty(this.nextStep))
			Messenger<string>.Broadcast("GuideStep",this.nextStep);
	}
	/// <summary>
	/// Set only by a matching broadcast, so a non-matching broadcast tears down only a step that
	/// was actually shown.
	/// </summary>
	bool inStep=false;
	void GuideStep(string stepName){
		if(this.stepName==stepName){
			if(this.button!=null)
				this.button.AddInputDelegate(this.InouteDelegate);
			else
				Messenger.AddListener("MissionFinded",this.MissionFinded);
			if(this.guideText!=null)
				this.guideText.Hide(false);
			inStep=true;
			this.guideAnim.StartAnim();
			if(gameObject.layer!=LayerMask.NameToLayer("Guide")){
				gameObject.layer=LayerMask.NameToLayer("Guide");
				if(children!=null){
					foreach(Transform t in children){
						if(t!=null)
							t.gameObject.layer=LayerMask.NameToLayer("Guide");
					}
				}
			}
			// "CityButton" is the one step that keeps map tapping enabled.
			MapControl2.Instance.canDrag=false;
			MapControl2.Instance.canTap=false;
			if(this.stepName=="CityButton"){
				MapControl2.Instance.canTap=true;
			}
		}else if(inStep){
			inStep=false;
			this.guideAnim.StopAnim();
			if(this.guideText!=null)
				this.guideText.Hide(true);
			if(this.button!=null)
				this.button.RemoveInputDelegate(this.InouteDelegate);
			else
				Messenger.RemoveListener("MissionFinded",this.MissionFinded);
			// A "CityButton" step stays in the "Guide" layer after it ends; the other steps return
			// to "GUI".
			if(this.stepName!="CityButton" && gameObject.layer!=LayerMask.NameToLayer("GUI")){
				gameObject.layer=LayerMask.NameToLayer("GUI");
				if(children!=null){
					foreach(Transform t in children){
						if(t!=null)
							t.gameObject.layer=LayerMask.NameToLayer("GUI");
					}
				}
			}
		}
	}
	void MissionFinded(){
		this.guideAnim.StopAnim();
		// A delayTime of 0 broadcasts the next step synchronously, inside this call.
		if(delayTime!=0)
			this.Invoke("NextStep",this.delayTime);
		else
			NextStep();
	}
	void InouteDelegate(ref POINTER_INFO ptr){
		// The IsInvoking check makes extra taps during the delay do nothing, so only one NextStep
		// is scheduled.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && !this.IsInvoking("NextStep")){
			if(this.stepName=="EquipButton"){
				int num= PrepareBatttleManager.Instance.TotalEquipedNum;
				// The equip step finishes only once at least three items are equipped; with 2
				// equipped a tap does nothing and the step stays active.
				if(num>=3){
					if(this.guideText!=null)
						this.guideText.Hide(true);
					this.guideAnim.StopAnim();
					if(delayTime!=0)
						this.Invoke("NextStep",this.delayTime);
					else
						NextStep();
				}
			}else{
				// Routes the chain: with nothing equipped it goes to "EquipButton"; otherwise
				// nextStep is emptied, so NextStep broadcasts nothing and the chain ends here.
				if(stepName=="BattleButton"){
					int num= PrepareBatttleManager.Instance.TotalEquipedNum;
					if(num==0){
						nextStep="EquipButton";
					}else{
						nextStep=string.Empty;
					}
				}
				this.guideAnim.StopAnim();
				if(delayTime!=0)
					this.Invoke("NextStep",this.delayTime);
				else
					NextStep();
			}
		} 
	}
}
