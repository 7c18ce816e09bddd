/*
 * Shows a modal wait panel that pauses the game by setting the time scale to zero, locks the fight
 * panel and puts a mask behind the panel. The panel closes in three ways: the cancel button, an
 * eight-second real-time timeout checked each frame, or the game-end message. All three go through
 * OnDismiss, which restores the time scale, and the button and timeout paths then notify
 * FightingManager.
 */
using UnityEngine;

public class BattleWaitingPanel : MonoBehaviour
{
	public const float TIME_TO_WAIT = 8f;

	[SerializeField]
	private UIButton btn_cancle;

	[SerializeField]
	private PackedSprite ps_anim;

	private bool isActive;

	private float realTimeWaitEnd;

	private void Awake()
	{
		EZGUIUtil.BindUIButtonScriptAndMethod(this.btn_cancle, this, "OnCancleTap");
		this.isActive = false;
		Messenger.AddListener("GameEndEvent", new Callback(this.OnGameEndEvent));
	}

	private void OnDestroy()
	{
		Messenger.RemoveListener("GameEndEvent", new Callback(this.OnGameEndEvent));
	}

	private void Update()
	{
		// Real time is used because the time scale is zero while the panel is open, so scaled time
		// would not advance.
		if (this.isActive && Time.realtimeSinceStartup > this.realTimeWaitEnd)
		{
			this.WaitTimeOut();
		}
	}

	public void OnBringIn(Vector3 _targetPoint)
	{
		if (this.isActive)
		{
			return;
		}
		this.isActive = true;
		Time.timeScale = 0f;
		GameUIMgr.LockFightPanel(true);
		this.realTimeWaitEnd = Time.realtimeSinceStartup + 8f;
		base.gameObject.SetActive(this.isActive);
		base.transform.position = _targetPoint;
		if (GameController.IsExsit)
		{
			GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21f);
		}
	}

	public void OnDismiss()
	{
		if (!this.isActive)
		{
			return;
		}
		this.isActive = false;
		Time.timeScale = 1f;
		GameUIMgr.LockFightPanel(false);
		if (GameController.IsExsit)
		{
			GameController.Instance.DisactiveMask();
		}
		base.gameObject.SetActive(this.isActive);
	}

	private void WaitTimeOut()
	{
		this.OnDismiss();
		FightingManager.Inst.WaitTimeOut();
	}

	private void OnCancleTap()
	{
		this.OnDismiss();
		FightingManager.Inst.CancelWait();
	}

	private void OnGameEndEvent()
	{
		if (this.isActive)
		{
			this.OnDismiss();
		}
	}
}
