/*
 * Shows a newly unlocked unit with its localized name and a posed, inert copy of its model over an
 * input-blocking mask. OnBringIn and OnDismiss record which transition is running, so the shared
 * TransitionDelegate knows what to do when it ends. After bring-in it plays a sound; after dismiss
 * it turns off the mask, hides the panel and broadcasts UnitUnlockPanel_TapOK 0.1 seconds later.
 * UnlockedUnit fills in the name and model and returns false when the model cannot be made.
 */
using System;
using UnityEngine;

public class UnitUnlockPanel : BasePanel
{
	[SerializeField]
	private SpriteText text_tittle;

	[SerializeField]
	private SpriteText text_unitName;

	[SerializeField]
	private UIButton btn_ok;

	[SerializeField]
	private Transform unitModelPos;

	private GameObject unitModel;

	private void Awake()
	{
		this.InitUIPanel();
		base.panel.blockInput = new bool[]
		{
			true,
			true,
			true,
			true
		};
	}

	private void Start()
	{
		EZGUIUtil.BindUIButtonScriptAndMethod(this.btn_ok, this, "OnTapOK");
	}

	public void OnBringIn(Vector3 _targetPoint)
	{
		if (this.isActive)
		{
			return;
		}
		this.isActive = true;
		this.CompletedTransitioningEZTransition();
		this.transitionState = TransitionState.BringIn;
		base.gameObject.SetActive(true);
		if (GameController.Instance != null)
		{
			GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21f);
		}
		base.transform.position = _targetPoint;
		base.panel.AddTempTransitionDelegate(new UIPanelBase.TransitionCompleteDelegate(this.TransitionDelegate));
		base.panel.BringIn();
	}

	public override void OnDismiss()
	{
		if (!this.isActive)
		{
			return;
		}
		this.isActive = false;
		this.CompletedTransitioningEZTransition();
		this.transitionState = TransitionState.Dismiss;
		// The model is deactivated and the reference dropped, so the next UnlockedUnit call works
		// on a freshly created model.
		if (this.unitModel != null)
		{
			this.unitModel.SetActive(false);
			this.unitModel = null;
		}
		base.panel.AddTempTransitionDelegate(new UIPanelBase.TransitionCompleteDelegate(this.TransitionDelegate));
		base.panel.Dismiss();
	}

	public bool UnlockedUnit(string _unitCode)
	{
		bool result = true;
		try
		{
			this.text_unitName.Text = LanguageManager.Inst.GetText(_unitCode);
			this.unitModel = UnitFactory2D.Instance.NewOriginalArmy(_unitCode, this.unitModelPos.position, Quaternion.Euler(0f, 180f, 0f));
			if (this.unitModel == null)
			{
				Debug.LogError("NewOriginalArmy " + _unitCode + " ERROR!");
				bool result2 = false;
				return result2;
			}
			// Turns off every script on the model and stops the unit's coroutines and invokes, so
			// the model stays a still display and does not act as a live unit.
			MonoBehaviour[] components = this.unitModel.GetComponents<MonoBehaviour>();
			foreach (MonoBehaviour monoBehaviour in components)
			{
				if (monoBehaviour != null)
				{
					monoBehaviour.enabled = false;
				}
			}
			BasicUnit component = this.unitModel.GetComponent<BasicUnit>();
			if (component != null)
			{
				component.StopAllCoroutines();
				component.CancelInvoke();
			}
			// The scale starts as the unit's model scale times 0.7, with armor also multiplied by
			// 1.7; for other ground units a model scale of 2 gives 1.4 on each axis. Air units are
			// then given fixed scales by unit code, and armor is set to 1.
			Vector3 one = Vector3.one;
			ArmyCategory unitCategory = BasicAttrManager.instance.GetUnitCategory(_unitCode);
			if (unitCategory == ArmyCategory.ARMOR)
			{
				one *= 1.7f;
			}
			float num = BasicAttrManager.instance.GetUnitModelScale(_unitCode);
			num *= 0.7f;
			if (this.unitModel.transform == null)
			{
				bool result2 = false;
				return result2;
			}
			this.unitModel.transform.localScale = num * one;
			this.unitModel.transform.parent = this.unitModelPos;
			this.unitModel.transform.localPosition = new Vector3(0f, 0f, -5f);
			if (unitCategory == ArmyCategory.AIRFORCE)
			{
				this.unitModel.transform.localPosition = new Vector3(0f, 15f, -5f);
				this.unitModel.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				if (_unitCode.Contains("AF7"))
				{
					this.unitModel.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
				}
				// This check comes after the AF7 check, so it decides the scale when a code
				// matches both.
				if (_unitCode.Contains("AF6") || _unitCode.Contains("GF6"))
				{
					this.unitModel.transform.localScale = new Vector3(0.44f, 0.44f, 1f);
				}
			}
			else if (unitCategory == ArmyCategory.ARMOR)
			{
				this.unitModel.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			// Inactive children are included, so every part of the model ends up on the GUI layer.
			Transform[] componentsInChildren = this.unitModel.gameObject.GetComponentsInChildren<Transform>(true);
			foreach (Transform transform in componentsInChildren)
			{
				if (transform != null)
				{
					transform.gameObject.layer = LayerManager.GUI_Layer;
				}
			}
		}
		catch
		{
			Debug.LogError(_unitCode + " create model error!!!");
			result = false;
		}
		return result;
	}

	private void OnTapOK()
	{
		this.OnDismiss();
	}

	private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		if (this.transitionState == TransitionState.BringIn)
		{
			if (InGameCameraControl.IsExsit)
			{
				UnitsAudioHelper.PlayClip("gameEndLevUp", InGameCameraControl.Inst.CurPosition, SoundType.come);
			}
		}
		else if (this.transitionState == TransitionState.Dismiss)
		{
			if (GameController.Instance != null)
			{
				GameController.Instance.DisactiveMask();
			}
			base.gameObject.SetActive(false);
			base.Invoke("DismissTransitionCompleted", 0.1f);
		}
		// The state returns to None, so a later transition callback does nothing unless a new
		// bring-in or dismiss sets it again.
		this.transitionState = TransitionState.None;
	}

	private void DismissTransitionCompleted()
	{
		Messenger.Broadcast("UnitUnlockPanel_TapOK");
	}
}
