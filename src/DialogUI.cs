using UnityEngine;
using System;
/// <summary>
/// This script is used to control a dialog ui
/// The purpose is indentical to the windows MessageBox function
/// </summary>
public class DialogUI : MonoBehaviour
{
	public SpriteText contentText;
	public UIButton leftButton;
	public UIButton rightButton;

	Action leftButtonClickAction;
	Action rightButtonClickAction;
	
	void Start() {
		if(GameController.Instance == null)
			return;
		// Places the mask one unit further along z than the dialog.
		GameController.Instance.ActiveMask(transform.position + Vector3.forward);
	}
	void OnEnable() {
		// Subscribed on enable and removed on disable, so a disabled or destroyed dialog never
		// gets mask taps. Tapping the mask closes the dialog without running either action.
		MaskUI.OnMaskTap += OnTapMask;
	}
	void OnDisable() {
		MaskUI.OnMaskTap -= OnTapMask;
	}
	
	#region Operation
	/// <summary>
	/// Init dialog with single button 
	/// </summary>
	/// <param name="content">显示的文本内容</param>
	/// <param name="buttonText">按钮上面的文本</param>
	public void Init(string content, string buttonText, Action action) {
		contentText.Text = content;//设置文本
		leftButton.Text = buttonText;//设置按钮文本
		leftButtonClickAction = action;
		leftButton.transform.localPosition = Util.TransHorizonal(leftButton.transform.localPosition, 0);

		rightButton.Hide(true);
		//设置按钮为居中了
		//屏蔽右个按钮
	}
	/// <summary>
	/// Init dialog with 2 buttons
	/// </summary>
	public void Init(string content, string leftButtonText, string rightButtonText, Action leftBtnAction, Action rightBtnAction) {
		//设置文本
		contentText.Text = content;
		//设置左按钮文本
		leftButton.Text = leftButtonText;
		//设置右按钮文本
		rightButton.Text = rightButtonText;

		leftButtonClickAction = leftBtnAction;
		rightButtonClickAction = rightBtnAction;
		//设置按钮在左右
		leftButton.transform.localPosition = Util.TransHorizonal(leftButton.transform.localPosition, -120);
		rightButton.transform.localPosition  = Util.TransHorizonal(rightButton.transform.localPosition, 120);
	
		rightButton.Hide(false);
	}
	void Hide() {
		if(GameController.Instance != null)
			GameController.Instance.DisactiveMask();
		// Destroying the object triggers OnDisable, which removes the mask handler, so a closed
		// dialog cannot be reused.
		Destroy(gameObject);
	}

	void OnTapMask() {
		Hide();
	}

	/// <summary>
	/// The action runs before the dialog is destroyed, so it can still read the dialog. A null
	/// action just closes it.
	/// </summary>
	void OnTapLeftButton() {
		if(leftButtonClickAction != null)
			leftButtonClickAction();
		Hide();
	}
	void OnTapRightButton() {
		if(rightButtonClickAction != null)
			rightButtonClickAction();
		Hide();
	}
	#endregion
}
