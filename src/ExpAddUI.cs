/*
 * Shows the experience each unit gained after a fight, in a scroll list of rows that each hold a
 * left and a right slot. Start builds the rows across frames, and Init fills the slots from the
 * reward and posts the fight result. The bring-in transition adds the rows to the scroll list, and
 * dismissing opens the end screen with the stored result and reward.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;

public class ExpAddUI : BasePanel
{
	public SpriteText text_title;
	public SpriteText text_expValue;
	public UIScrollList ScrollList;
	public UIButton btn_ok;
	
	public GameObject expAddScrollItemRef;
	
	private Reward reward;
	private FightResult gameResult;
	
	List<GameObject> scrollItemList;
	List<AddExpItem> addExpItems;
	
	#region Unity lifecycle
	void Awake()
	{
		InitUIPanel();
	}
	
	void Start ()
	{
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_ok, this, "OnTapOK");
		StartCoroutine(LoadNodeList());
	}
	
	void OnDestroy()
	{
	}
	
	/// <summary>
	/// Makes at least 10 slots and one row per two slots, yielding a frame between steps. For
	/// example, 13 equipped units give 7 rows and 14 slots; the odd count then drops the last slot,
	/// leaving 13.
	/// </summary>
	IEnumerator LoadNodeList()
	{
		
		scrollItemList = new List<GameObject>();
		addExpItems = new List<AddExpItem>();
		int totalEquipedCnt = 0;
		
		totalEquipedCnt = PrepareBatttleManager.Instance.TotalEquipedNum;
		
		if(totalEquipedCnt < 10) {
			totalEquipedCnt = 10;
		}
		
		GameObject scrollItem = null;
		int itemIndex = 0;
		for (int i = 0; i < totalEquipedCnt; ++i) 
		{
			yield return null;
			if (i % 2 == 0) {				
				scrollItem = Instantiate(expAddScrollItemRef, transform.position, Quaternion.identity) as GameObject;	

				scrollItem.transform.parent = ScrollList.transform;
				scrollItemList.Add(scrollItem);
				
				ExpAddScrollItem expAddScrollItem = scrollItem.GetComponent<ExpAddScrollItem>();
				addExpItems.Add(expAddScrollItem.LeftItem);
				addExpItems.Add(expAddScrollItem.RightItem);
				
				expAddScrollItem.SetIndex(itemIndex);
				itemIndex++;
				
				yield return null;
			}
		}
		
		if(totalEquipedCnt %2 != 0) {
			if(addExpItems.Count > 0) {
				var lastItem = addExpItems[addExpItems.Count - 1];
				addExpItems.RemoveAt(addExpItems.Count - 1);
				lastItem.gameObject.SetActive(false);
			}
		}
	}
	#endregion
	
	#region Public Methods
	/// <summary>
	/// Registers the transition delegate so that the end of the bring-in transition fills and
	/// scrolls the list.
	/// </summary>
	public void OnBringIn(Vector3 _targetPoint)
	{
		transform.position = _targetPoint;
		if(GameController.IsExsit) {
			GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21f);
		}
		panel.AddTempTransitionDelegate(TransitionDelegate);
		panel.BringIn();
	}
	
	public override void OnDismiss()
	{
		panel.AddTempTransitionDelegate(TransitionDelegate);
		panel.Dismiss();
		UnitManager2D.Instance.ClearAllUnit();
	}
	
	void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		// Branches on the transition name, because both bring-in and dismiss register the same
		// delegate.
		if(transition.name == "Dismiss Forward") {
			gameObject.SetActive(false);
			GameUIMgr.Instance.GotoEndUI(gameResult, reward);
		} else if(transition.name == "Bring In Forward") {
			RefreshScrollList();
			if(ScrollList.Count > 0) {
				// Scrolls to the second row when there is one, otherwise to the first.
				int targetIndex = ScrollList.Count > 1 ? 1 : 0;
				ScrollList.ScrollToItem(targetIndex, 600f);
			}
			
		}
	}
	
	
	#endregion
	
	#region Private Methods
	
	private void OnTapOK()
	{
		OnDismiss();
	}
	
	#endregion
	
	#region Public
	
	/// <summary>
	/// Relies on LoadNodeList having already created addExpItems, since AddItemToList indexes into
	/// it.
	/// </summary>
	public void Init(FightResult _gameResult, Reward _reward)
	{
		gameResult = _gameResult;
		reward = _reward;
		
		AddItemToList(_gameResult, _reward);
		
		text_expValue.Text = PlayerCommander2D.Instance.TotalUnitExpGain.ToString();
		text_title.Text = FightingManager.Inst.GameEndText;
		
		bool _isOnline = GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE);
		if(Player.Instance != null)
			Player.Instance.PostPlayerData(_gameResult, _isOnline, _reward);
	}
	
	/// <summary>
	/// Fills slots in order from reward.unitExpAdd, stopping when the slots run out, then hides
	/// every unused slot.
	/// </summary>
	void AddItemToList(FightResult _gameResult, Reward _reward)
	{
		int i = 0;
		foreach (var node in reward.unitExpAdd) {
			if(i >= addExpItems.Count) {
				break;
			}
			AddExpItem temp = addExpItems[i];
			temp.Init(node.Key, node.Value);
			i++;
		}
		
		//Hide extral item
		for (; i < addExpItems.Count; i++) {
			AddExpItem temp = addExpItems[i];
			temp.Hide();
		}
	}
	
	/// <summary>
	/// Adds each prebuilt row object to the scroll list; it does nothing if the rows were never
	/// built.
	/// </summary>
	void RefreshScrollList()
	{
		if(scrollItemList != null) {
			for (int i = 0; i < scrollItemList.Count; i++) 
			{
				ScrollList.AddItem(scrollItemList[i]);
			}
		}
	}
	
	#endregion
}
