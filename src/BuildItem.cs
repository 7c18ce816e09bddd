/*
 * Drives one unit build button: it loads the cost and cooldown for a unit code, shows them on a
 * progress bar, and spends build coin to create the unit once the button is ready. Update runs the
 * bar as a small state machine: after a purchase the bar drains from full to empty in one second,
 * then refills over the cooldown, and at full the item can build again. Normal units build on a
 * tap. Support units build on a tap or on a drag released over the battlefield, and a static
 * aiming flag is shared by every item. The coin-refresh message recolours the cost text and
 * updates the ready highlight.
 */
using System;
using System.Collections;
using UnityEngine;

public class BuildItem : MonoBehaviour
{
	public SpriteText text_Cost;

	public UIButton button;

	public UIProgressBar progressBar;

	public PackedSprite armyIcon;

	public PackedSprite ps_BG_CanBuild;

	private string unitCode;

	private bool isSupport;

	public const int MAX_UNIT_COUNT = 30;

	private float width = 104f;

	private float height = 100f;

	private float coolingTime = 2f;

	private int buildCoin = 110;

	/// <summary>
	/// Chooses between two flows. With it false, both normal and support items use the
	/// drain-then-refill cycle and build only on a full bar.
	/// </summary>
	private static readonly bool NORMAL_DELAY = false;

	private bool isCostTextRed;

	private const float COOLINGTIMERATE = 1f;

	private float coolingTimeRate = 1f;

	private float progressValue;

	private float startDecreaseTime;

	private float startIncreaseTime;

	private BuildItem.ProgressBarState barState;

	/// <summary>
	/// Because this is static, only one support item among all build items can be aiming a drag at
	/// a time.
	/// </summary>
	public static bool ISAIMING = false;

	private ScreenInformation battlefieldScreen;

	private bool freeze;

	/// <summary>
	/// True only on the item that started the current aim, so a release or tap builds from that
	/// item alone.
	/// </summary>
	private bool prepareSupport;

	private Transform dragIcon;

	private static Color supportProgressBarColor = new Color(1f, 0.5882353f, 0.26666668f, 1f);

	private static Color normalProgressBarColor = Color.white;

	public float Width
	{
		get
		{
			return this.width;
		}
	}

	public float Height
	{
		get
		{
			return this.height;
		}
	}

	public int BuildCoin
	{
		get
		{
			return this.buildCoin;
		}
	}

	private void Awake()
	{
		Messenger.AddListener("RefreshBuildCoin", new Callback(this.OnBuildCoinUpdated));
	}

	private void OnDestroy()
	{
		this.dragIcon = null;
		Messenger.RemoveListener("RefreshBuildCoin", new Callback(this.OnBuildCoinUpdated));
	}

	public void Init(string _unitCode)
	{
		this.unitCode = _unitCode;
		base.gameObject.name = this.unitCode;
		BasicAttr basicAttr = BasicAttrManager.instance.GetBasicAttr(this.unitCode);
		this.buildCoin = basicAttr.buildCoint;
		this.coolingTime = basicAttr.coolingTime;
		TechRecord techRecord = TechnologyManager.Instance.GetTechRecord(_unitCode);
		if (techRecord != null)
		{
			this.buildCoin -= techRecord.GetExtraAttr(TechnologyType.BUILDCOST);
			this.coolingTime -= (float)techRecord.GetExtraAttr(TechnologyType.BUILDTIME);
		}
		// Technology records lower the cost and cooldown. A cooldown of exactly zero is raised to
		// 0.0001 so the refill division in Update has a non-zero divisor.
		if (this.coolingTime == 0f)
		{
			this.coolingTime = 0.0001f;
		}
		this.isSupport = DataUtil.IsSupport(this.unitCode);
		if (this.text_Cost != null)
		{
			this.text_Cost.Text = this.buildCoin.ToString();
			// The cost text starts red and turns white on the first coin refresh that finds enough
			// coin.
			this.isCostTextRed = true;
			this.text_Cost.SetColor(Color.red);
		}
		if (this.armyIcon != null)
		{
			int unitIconFrameIndex = GUIDataManager.Inst.GetUnitIconFrameIndex(this.unitCode);
			this.armyIcon.PlayAnim(0, unitIconFrameIndex);
		}
		if (this.isSupport)
		{
			this.progressBar.SetColor(BuildItem.supportProgressBarColor);
			this.button.AddInputDelegate(new EZInputDelegate(this.SuportButtonInputDelegate));
		}
		else
		{
			EZGUIUtil.BindUIButtonScriptAndMethod(this.button, this, "OnTap");
			this.progressBar.SetColor(BuildItem.normalProgressBarColor);
		}
		this.BuildStateUpdated();
		this.barState = BuildItem.ProgressBarState.Empty;
		base.StartCoroutine(this._Init());
		this.battlefieldScreen = ScreenInformation.BattlefieldScreen;
	}

	private IEnumerator _Init()
	{
		// Polls every half second until global state flag 32 is set. The first refill then runs at
		// 0.001 of the cooldown, so a 2 second cooldown fills in 0.002 seconds and the item is
		// ready almost at once.
		while (!GlobalStateKeeper.Instance.IsInState(32))
		{
			yield return new WaitForSeconds(0.5f);
		}
		this.SetTempCoolingTimeRate(0.001f);
		if (BuildItem.NORMAL_DELAY)
		{
			if (this.isSupport)
			{
				this.StartIncrease();
			}
		}
		else
		{
			this.StartIncrease();
		}
		yield break;
	}

	public void SetTempCoolingTimeRate(float _coolingTempTimeRate)
	{
		// The rate multiplies the length of the next refill and is reset to 1 when the bar fills;
		// zero is replaced by 0.0001 to keep the divisor non-zero.
		if (_coolingTempTimeRate == 0f)
		{
			_coolingTempTimeRate = 0.0001f;
		}
		this.coolingTimeRate = _coolingTempTimeRate;
	}

	public void SetFreeze(bool _freeze)
	{
		this.freeze = _freeze;
		// Freezing this item while it owns the aim cancels the aim and returns the drag icon.
		if (_freeze && this.prepareSupport && BuildItem.ISAIMING)
		{
			this.prepareSupport = (BuildItem.ISAIMING = false);
			ExplosionManager.instance.RecycleDragIcon();
		}
	}

	private void SuportButtonInputDelegate(ref POINTER_INFO ptr)
	{
		if (this.freeze)
		{
			return;
		}
		// Input is ignored unless the item can build, so dragging an unready item never starts
		// aiming. Codes containing F1 skip aiming: a tap builds at the original born point. Other
		// support units start aiming on the first drag, move the drag icon (clamped to the road)
		// on every drag event, and build where the pointer is released or tapped.
		if (this.IsCanBuild())
		{
			switch (ptr.evt)
			{
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (this.unitCode.Contains("F1"))
				{
					this.prepareSupport = (BuildItem.ISAIMING = false);
					this.BuildSupportF1(BornPointMgr.Instance.GetOriBornPoint(true).position);
				}
				if (BuildItem.ISAIMING && this.prepareSupport)
				{
					this.prepareSupport = (BuildItem.ISAIMING = false);
					this.BuildSupport(ptr.devicePos);
				}
				break;
			case POINTER_INFO.INPUT_EVENT.DRAG:
				if (this.unitCode.Contains("F1"))
				{
					break;
				}
				if (!BuildItem.ISAIMING)
				{
					this.prepareSupport = (BuildItem.ISAIMING = true);
					this.dragIcon = ExplosionManager.instance.GetDragIcon();
				}
				if (this.dragIcon == null)
				{
					this.dragIcon = ExplosionManager.instance.GetDragIcon();
				}
				if (this.prepareSupport)
				{
					Vector3 position = this.battlefieldScreen.ScreenToWorldPoint(ptr.devicePos);
					// The drag icon is placed at z = 40, while the built unit is placed at z = 0.
					position.z = 40f;
					this.dragIcon.transform.position = RoadManager.ClampPoint(position);
				}
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				if (this.unitCode.Contains("F1"))
				{
					break;
				}
				if (BuildItem.ISAIMING && this.prepareSupport)
				{
					this.prepareSupport = (BuildItem.ISAIMING = false);
					this.BuildSupport(ptr.devicePos);
				}
				break;
			}
		}
	}

	private void BuildSupport(Vector3 _screenPos)
	{
		ExplosionManager.instance.RecycleDragIcon();
		// Converts the screen point to world space, flattens it to z = 0 and clamps it to the
		// road, creates the unit there, subtracts the cost and starts the drain.
		Vector3 position = this.battlefieldScreen.ScreenToWorldPoint(_screenPos);
		position.z = 0f;
		position = RoadManager.ClampPoint(position);
		PlayerCommander2D.Instance.CreateSupportArmy(this.unitCode, position);
		PlayerCommander2D.Instance.AddBuildCoin(-this.buildCoin);
		this.StartDecrease();
	}

	private void BuildSupportF1(Vector3 tarPoint)
	{
		ExplosionManager.instance.RecycleDragIcon();
		tarPoint.z = 0f;
		tarPoint = RoadManager.ClampPoint(tarPoint);
		PlayerCommander2D.Instance.CreateSupportArmy(this.unitCode, tarPoint);
		PlayerCommander2D.Instance.AddBuildCoin(-this.buildCoin);
		this.StartDecrease();
	}

	private void OnTap()
	{
		if (this.freeze || BuildItem.ISAIMING)
		{
			return;
		}
		// With more than 30 objects in ObjectPoolA, the tap shows a localized message and builds
		// nothing.
		if (UnitManager2D.Instance.ObjectPoolA.Count > 30)
		{
			GameUIMgr.Instance.PopText(LanguageManager.Inst.GetText("Maximum unit number reached"), 1f);
			return;
		}
		if (this.IsCanBuild())
		{
			this.BuildNormal();
		}
	}

	private void BuildNormal()
	{
		// Coin is spent first; with NORMAL_DELAY false, the unit is then created at once and the
		// bar starts to drain.
		PlayerCommander2D.Instance.AddBuildCoin(-this.buildCoin);
		if (BuildItem.NORMAL_DELAY)
		{
			this.StartIncrease();
		}
		else
		{
			PlayerCommander2D.Instance.CreateNormalArmy(this.unitCode, false);
			this.StartDecrease();
		}
	}

	/// <summary>
	/// An item is ready only in state 32, with enough coin and a Full bar; with NORMAL_DELAY true,
	/// normal items need an Empty bar instead.
	/// </summary>
	public bool IsCanBuild()
	{
		if (!GlobalStateKeeper.Instance.IsInState(32))
		{
			return false;
		}
		bool result = false;
		if (this.isSupport)
		{
			result = (this.barState == BuildItem.ProgressBarState.Full && PlayerCommander2D.Instance.IsEnoughToBuildArmy(this.unitCode));
		}
		else if (BuildItem.NORMAL_DELAY)
		{
			result = (this.barState == BuildItem.ProgressBarState.Empty && PlayerCommander2D.Instance.IsEnoughToBuildArmy(this.unitCode));
		}
		else
		{
			result = (this.barState == BuildItem.ProgressBarState.Full && PlayerCommander2D.Instance.IsEnoughToBuildArmy(this.unitCode));
		}
		return result;
	}

	private void Update()
	{
		switch (this.barState)
		{
		case BuildItem.ProgressBarState.Decreasing:
		{
			// The drain always lasts one second, whatever the cooldown: 0.25 seconds in gives a
			// value of 0.75.
			float num = Time.time - this.startDecreaseTime;
			float num2 = 1f;
			this.progressValue = (num2 - num) / num2;
			if (num >= num2)
			{
				this.progressValue = 0f;
				this.barState = BuildItem.ProgressBarState.Empty;
				if (BuildItem.NORMAL_DELAY)
				{
					if (this.isSupport)
					{
						this.StartIncrease();
					}
				}
				else
				{
					this.StartIncrease();
				}
			}
			if (this.progressBar != null)
			{
				this.progressBar.Value = this.progressValue;
			}
			break;
		}
		case BuildItem.ProgressBarState.Increasing:
		{
			float num = Time.time - this.startIncreaseTime;
			// While the item is frozen, the start time keeps moving forward, so the bar stays at
			// zero and refills from the beginning after unfreezing.
			if (this.freeze)
			{
				this.startIncreaseTime = Time.time;
				num = 0f;
			}
			// Example: cooldown 2 and rate 1 give 0.25 after 0.5 seconds; the bar is full when the
			// elapsed time reaches cooldown times rate.
			this.progressValue = num / (this.coolingTime * this.coolingTimeRate);
			if (num >= this.coolingTime * this.coolingTimeRate)
			{
				this.progressValue = 1f;
				this.barState = BuildItem.ProgressBarState.Full;
				this.WaitCompleted();
			}
			if (this.progressBar != null)
			{
				this.progressBar.Value = this.progressValue;
			}
			break;
		}
		}
	}

	private void StartDecrease()
	{
		this.startDecreaseTime = Time.time;
		if (BuildItem.NORMAL_DELAY)
		{
			if (this.isSupport)
			{
				this.progressValue = 1f;
				this.barState = BuildItem.ProgressBarState.Decreasing;
			}
			else
			{
				this.progressValue = 0f;
				this.barState = BuildItem.ProgressBarState.Empty;
			}
		}
		else
		{
			this.progressValue = 1f;
			this.barState = BuildItem.ProgressBarState.Decreasing;
		}
		// Hiding the highlight marks the item as not buildable while the bar cycles.
		if (this.ps_BG_CanBuild != null)
		{
			this.ps_BG_CanBuild.Hide(true);
		}
	}

	private void StartIncrease()
	{
		this.DisableButton(true);
		this.progressValue = 0f;
		this.startIncreaseTime = Time.time;
		this.barState = BuildItem.ProgressBarState.Increasing;
	}

	private void WaitCompleted()
	{
		// The temporary rate lasts for one refill only.
		this.coolingTimeRate = 1f;
		if (BuildItem.NORMAL_DELAY)
		{
			if (!this.isSupport)
			{
				this.text_Cost.Text = this.buildCoin.ToString();
				PlayerCommander2D.Instance.CreateNormalArmy(this.unitCode, false);
				this.StartDecrease();
				this.BuildStateUpdated();
			}
		}
		else
		{
			this.BuildStateUpdated();
		}
	}

	private void BuildStateUpdated()
	{
		if (this.IsCanBuild())
		{
			this.DisableButton(false);
		}
		else
		{
			this.DisableButton(true);
		}
	}

	private void DisableButton(bool ifShouldDisable)
	{
		if (this.ps_BG_CanBuild != null)
		{
			this.ps_BG_CanBuild.Hide(ifShouldDisable);
		}
	}

	private void OnBuildCoinUpdated()
	{
		// The message is ignored before Init sets a unit code. The colour flag keeps the colour
		// from being set again on every refresh: the text turns white when coin covers the cost
		// and red otherwise.
		if (this.unitCode == null)
		{
			return;
		}
		this.BuildStateUpdated();
		if (PlayerCommander2D.Instance.BuildCoin >= this.buildCoin)
		{
			if (this.isCostTextRed)
			{
				this.isCostTextRed = false;
				this.text_Cost.SetColor(Color.white);
			}
		}
		else if (!this.isCostTextRed)
		{
			this.isCostTextRed = true;
			this.text_Cost.SetColor(Color.red);
		}
	}

	private enum ProgressBarState
	{
		Empty,
		Full,
		Decreasing,
		Increasing
	}
}
