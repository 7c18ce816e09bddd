/*
 * Shows or hides heal, attack and defence icons beside a health bar. Each hide flag is stored
 * inverted in the icon's needMaxSize. The attack icon starts hidden, and every frame all three
 * icons copy the health bar's hidden state into needHide.
 */
using UnityEngine;

public class AffectMgr : MonoBehaviour
{
	public bool isHideHeal
	{
		get { return !healSAI.needMaxSize; }
		set { healSAI.needMaxSize = !value; }
	}
	public bool isHideAtk
	{
		get { return !atkSAI.needMaxSize; }
		set { atkSAI.needMaxSize = !value; }
	}
	public bool isHideDef
	{
		get { return !defSAI.needMaxSize; }
		set { defSAI.needMaxSize = !value; }
	}

	public UIProgressBar healthBar;
	public SizeAdjustIcon healSAI;
	public SizeAdjustIcon atkSAI;
	public SizeAdjustIcon defSAI;

	bool isVisible = true;

	void Start()
	{
		HideAtk(true);
	}

	public void HideHeal(bool _hide)
	{
		isHideHeal = _hide;
	}
	public void HideAtk(bool _hide)
	{
		isHideAtk = _hide;
	}
	public void HideDef(bool _hide)
	{
		isHideDef = _hide;
	}

	// Update is called once per frame
	void Update()
	{
		// Runs each frame, so a hidden health bar overrides the per-icon flags until it shows
		// again.
		isVisible = !healthBar.IsHidden();
		healSAI.needHide = !isVisible;
		atkSAI.needHide = !isVisible;
		defSAI.needHide = !isVisible;
	}
}
