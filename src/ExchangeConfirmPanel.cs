/*
 * Asks the player to confirm a gold purchase for an Exchange_Item and copies the item's value and
 * cost texts into the panel. While the panel is open, the mask's tap handlers are saved and
 * cleared, so a tap on the mask only closes this panel, and the saved handlers are restored on
 * dismiss. The mask is turned off and the panel dequeued only after the dismiss transition
 * completes. Confirming closes the panel before the item performs the exchange.
 */
using System;
using UnityEngine;

public class ExchangeConfirmPanel : BasePanel
{
	public SpriteText confirmText;

	public SpriteText infoText;

	public PackedSprite moneyIcon;

	public SpriteText moneyText;

	private Exchange_Item item;

	private Delegate[] delegates;

	private void Awake()
	{
		this.InitUIPanel();
	}

	public void OnBringIn(Vector3 _tarPoint, Exchange_Item item)
	{
		if (this.isActive)
		{
			return;
		}
		this.isActive = true;
		base.transform.position = _tarPoint;
		// The mask sits 10 units behind the panel on z.
		GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10f);
		this.delegates = MaskUI.GetDelegates();
		MaskUI.ClearAction();
		MaskUI.OnMaskTap += new Action(this.OnTapClose);
		OutUIMgr.Instance.EnqueuePanel(this);
		this.SetUp(item);
		base.panel.BringIn();
	}

	private void SetUp(Exchange_Item item)
	{
		this.item = item;
		this.confirmText.Text = LanguageManager.Inst.GetText("ARE YOU SURE YOU WANT TO BUY?");
		this.infoText.Text = item.text_Value.Text + " " + LanguageManager.Inst.GetText("GOLD");
		this.moneyText.Text = item.text_Cost.Text;
		this.moneyIcon.PlayAnim(1);
	}

	public override void OnDismiss()
	{
		if (!this.isActive)
		{
			return;
		}
		this.isActive = false;
		MaskUI.OnMaskTap -= new Action(this.OnTapClose);
		MaskUI.SetDelegates(this.delegates);
		base.panel.AddTempTransitionDelegate(new UIPanelBase.TransitionCompleteDelegate(this.TransitionDelegate));
		base.panel.Dismiss();
	}

	private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		GameController.Instance.DisactiveMask();
		base.transform.position = OutUIMgr.Instance.DisappearPosition;
		OutUIMgr.Instance.DequeuePanel(this);
	}

	private void OnTapOK()
	{
		this.OnTapClose();
		this.item.DoExchange();
	}

	private void OnTapClose()
	{
		this.OnDismiss();
	}
}
