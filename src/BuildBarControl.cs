/*
 * Builds a row of unit build buttons, one BuildItem per equipped unit, and keeps the row centred.
 * A static reference to the last awakened instance is set in Awake and cleared in OnDestroy. After
 * a 1.5 second delay, unless global state flag 512 is set, the normal units and then the support
 * units from PrepareBatttleManager are inserted. Each insertion lays out the whole row again, and
 * the game-end message freezes every item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildBarControl : MonoBehaviour
{
	private List<BuildItem> itemsList = new List<BuildItem>();

	public GameObject sourceItemObj;

	private static BuildBarControl buildBar;

	public static BuildBarControl BuildBar
	{
		get
		{
			return BuildBarControl.buildBar;
		}
	}

	private void Awake()
	{
		BuildBarControl.buildBar = this;
		if (this.itemsList.Count > 0)
		{
			this.itemsList.Clear();
		}
		Messenger.AddListener("GameEndEvent", new Callback(this.OnGameEnd));
	}

	private void Start()
	{
		base.StartCoroutine(this._Init());
	}

	private void OnDestroy()
	{
		Messenger.RemoveListener("GameEndEvent", new Callback(this.OnGameEnd));
		BuildBarControl.buildBar = null;
	}

	private IEnumerator _Init()
	{
		yield return new WaitForSeconds(1.5f);
		if (!GlobalStateKeeper.Instance.IsInState(512) && Player.Instance != null)
		{
			for (int i = 0; i < PrepareBatttleManager.Instance.EquipArmorCnt; i++)
			{
				this.InsertItem(PrepareBatttleManager.Instance.EquipNormalArr[i]);
			}
			for (int i = 0; i < PrepareBatttleManager.Instance.EquipSupportCnt; i++)
			{
				this.InsertItem(PrepareBatttleManager.Instance.EquipSupportArr[i]);
			}
		}
		yield break;
	}

	private BuildItem NewBuildItem(string _unitCode)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(this.sourceItemObj) as GameObject;
		BuildItem component = gameObject.GetComponent<BuildItem>();
		component.Init(_unitCode);
		return component;
	}

	/// <summary>
	/// Returns the local position of the leftmost slot so the row is centred on x = 0, at y = 9 and
	/// z = -1. Example with width 104: four items give -2 * 104 + 52 = -156, so the centres are
	/// -156, -52, 52 and 156; three items give -1 * 104 = -104, so the centres are -104, 0 and 104.
	/// </summary>
	private Vector3 CalcLeftPos(int _itemCount, float _width)
	{
		Vector3 result = new Vector3(0f, 9f, -1f);
		if (_itemCount % 2 == 0)
		{
			result.x = (float)(-(float)_itemCount / 2) * _width + _width * 0.5f;
		}
		else
		{
			int num = (int)((float)_itemCount * 0.5f);
			result.x = (float)(-(float)num) * _width;
		}
		return result;
	}

	public BuildItem InsertItem(string _unitCode)
	{
		BuildItem buildItem = this.NewBuildItem(_unitCode);
		this.itemsList.Add(buildItem);
		int count = this.itemsList.Count;
		// The first item's width sets the spacing for every slot.
		float width = this.itemsList[0].Width;
		Vector3 b = this.CalcLeftPos(count, width);
		for (int i = 0; i < count; i++)
		{
			this.itemsList[i].transform.parent = base.transform;
			// The new item pops in at its slot by scaling up from zero over one second, while
			// existing items slide to their new slots in half a second.
			if (i == count - 1)
			{
				this.itemsList[i].transform.localPosition = b;
				this.itemsList[i].transform.localScale = Vector3.zero;
				iTween.ScaleTo(this.itemsList[i].gameObject, iTween.Hash(new object[]
				{
					"scale",
					Vector3.one,
					"time",
					1f
				}));
			}
			else
			{
				iTween.MoveTo(this.itemsList[i].gameObject, iTween.Hash(new object[]
				{
					"position",
					b,
					"islocal",
					true,
					"time",
					0.5f
				}));
			}
			b.x += width;
		}
		return buildItem;
	}

	private void OnGameEnd()
	{
		if (this.itemsList != null)
		{
			for (int i = 0; i < this.itemsList.Count; i++)
			{
				this.itemsList[i].SetFreeze(true);
			}
		}
	}
}
