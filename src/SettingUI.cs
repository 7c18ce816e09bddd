/*
 * Slide-in settings panel with music and sound sliders and a reset confirmation board, all moved
 * with iTween at speed 2000. A shared mask object is created on first use and moved between z 5
 * and z -5 depending on whether the board is open. Tapping the mask acts as Cancel.
 */
using UnityEngine;
using DataTable;
using Dxxx;

public class SettingUI : MonoBehaviour
{
	public UISlider slider_Music;
	public UISlider slider_Sound;
	public GameObject verifyBoard;
	public UIButton btn_reset;
	public GameObject maskObj;

	private float soundValue;
	private float musicValue;

	void OnDestroy()
	{
		if(maskObj != null)
			Destroy(maskObj);
	}

	public void OnResetTap()
	{
		btn_reset.controlIsEnabled = false;
		// The mask moves to z = -5 while the board is open. The disabled reset button also tells
		// SeparateVerifyBoad to leave the mask showing.
		PopMask(-5);
		soundValue = slider_Sound.Value;
		musicValue = slider_Music.Value;

		Debug.Log("musicValue:" + musicValue + "  soundValue:" + soundValue);
		SeparateVerifyBoad();
		verifyBoard.SetActive(true);
		iTween.MoveTo(verifyBoard, iTween.Hash(
			new object[]{"position", new Vector3(0, 0, -5),
			"islocal", true,
			"speed", 2000,
			"easetype", iTween.EaseType.linear
			}));
	}
	
	public void OnVerifyOkTap()
	{
		PopMask(5);
		btn_reset.controlIsEnabled = true;
		MoveOut();
	}
	
	public void OnVerifyCancelTap()
	{
		PopMask(5);
		btn_reset.controlIsEnabled = true;
		MoveOut();
	}
	
	public void MoveIn()
	{
		transform.position = Vector3.up * 700;

		// Both sliders are reset to 0.5 each time the panel slides in.
		soundValue = 0.5f;
		musicValue = 0.5f;
		slider_Sound.Value = soundValue;
		slider_Music.Value = musicValue;
		
		PopMask(5);
		iTween.MoveTo(gameObject, iTween.Hash(
			new object[]{"position", new Vector3(0, 0, 0),
			"islocal", true,
			"speed", 2000,
			"easetype", iTween.EaseType.linear
			}));
	}
	
	public void MoveOut()
	{
		// When the slide-out ends, iTween calls SeparateVerifyBoad by name on this object.
		iTween.MoveTo(gameObject, iTween.Hash(
			new object[]{"position", new Vector3(0, 700, 0),
			"islocal", true,
			"speed", 2000,
			"easetype", iTween.EaseType.linear,
			"oncompletetarget", gameObject,
			"oncomplete","SeparateVerifyBoad"}));
	}
	
	private void PopMask(int zAxis)
	{
		if(maskObj == null)
		{
			maskObj = Instantiate(Resources.Load("Prefab/UI/Mask")) as GameObject;
			// Subscribed once, when the mask is first created; from then on a mask tap runs the
			// Cancel path.
			MaskUI.OnMaskTap += ()=>{
				OnVerifyCancelTap();
			};
		}
		maskObj.SetActive(true);
		maskObj.transform.localPosition =  Vector3.forward * zAxis;
	}
	
	private void SeparateVerifyBoad()
	{
		// Moves the board back to y = 510. The mask is hidden only when the reset button is
		// enabled, which means no confirmation is in progress.
		verifyBoard.transform.localPosition = new Vector3(0,510,-5);
		//only when this setting ui is totally hide then set the mask to false
		if(btn_reset.controlIsEnabled)
			maskObj.SetActive(false);
	}
}
