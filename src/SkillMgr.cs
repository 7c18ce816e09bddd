/*
 * Skill buttons on a unit let the player cast a skill by releasing a button whose object name is
 * the skill name. Casting is blocked while buildDetector reports a detection or while a cast is
 * already under way, and button transparency shows whether a cast is possible.
 */
using UnityEngine;

public class SkillMgr : MonoBehaviour
{
	public UIButton[] buttons;
	public buildDetector bd;
	/// <summary>
	/// Once set by a cast, this blocks further casts and refresh, and this class resets it only in
	/// Start.
	/// </summary>
	public bool IsCasting;
	BasicUnit ownUnit;

	void Start ()
	{
		foreach (UIButton b in buttons) {
			b.AddInputDelegate (OnSkillButton);			
		}

		IsCasting = false;
		// Start reads ownUnit.IsA, so SetUp has to run before Start. Buttons are turned off in
		// CHALLENGE_AI or SEND_MAIL mode and for non-A units.
		if(GlobalStateKeeper.Instance.IsInState(GameState.CHALLENGE_AI) || GlobalStateKeeper.Instance.IsInState(GameState.SEND_MAIL) || !ownUnit.IsA)
		{
			foreach (UIButton b in buttons) {
				b.gameObject.SetActive(false);
			}		
		}
	}

	void OnDestroy ()
	{
		// Removing the delegates stops the buttons from calling back into a destroyed manager.
		foreach (UIButton b in buttons) {
			b.RemoveInputDelegate (OnSkillButton);
		}
		ownUnit = null;
	}
	public void SetUp(BasicUnit _bu)
	{
		ownUnit = _bu;
		ShowBtn();
		if(_bu.IsA)
		{
			// Cancelling first keeps repeated SetUp calls from stacking several refresh loops.
			this.CancelInvoke("RefreshBtnState");
			// Re-evaluates the buttons' look every 0.5 s, starting immediately.
			this.InvokeRepeating("RefreshBtnState",0,0.5f);
		}
	}
	private void HideBtn()
	{
		foreach (UIButton b in buttons) {
			b.Hide(true);
		}		
	}

	private void ShowBtn()
	{
		foreach (UIButton b in buttons) {
			b.Hide(false);
		}		
	}

	public void HideRing()
	{
		HideBtn();
	}

	public void SetColor(Color c)
	{
		foreach (UIButton b in buttons) {
			b.SetColor(c);
		}
	}

	private bool CanBuild()
	{
		return !bd.IsDetected;
	}

	private void RefreshBtnState()
	{
		if (IsCasting)
			return;
		if (CanBuild ())
			SetColor (new Color (1, 1, 1, 1));
		else
			SetColor (new Color (1, 1, 1, 0.2f));
	}

	private bool CanCast()
	{
		return CanBuild () && !IsCasting;
	}

	private void OnSkillButton (ref POINTER_INFO ptr){
		// Only a release fires a skill, so pressing and dragging off does nothing.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE){
			string s = ptr.targetObj.name;
			// The mine skill is refused with a message when the player's mine limit is reached,
			// before any cast check.
			if(s=="mine" && MineManager.Inst.IsPlayerMineFull()){
				GameUIMgr.Instance.PopText(LanguageManager.Inst.GetText("Maximum landmine number reached"),1);
				return;
			}
			if(CanCast ()){
				// The unit is deselected before casting, and IsCasting is then set so a second
				// release cannot cast again.
				ownUnit.SetSelected(false);
				ownUnit.CastSkill(ptr.targetObj.name);
				IsCasting = true;
			}
		}
	}
	
}
