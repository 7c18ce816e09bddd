/*
 * UI row for one achievement. SetUp pulls the config and the player's record from AchievementMgr
 * and recomputes the star count. It then decides whether the receive button shows, and fills the
 * reward, progress and star widgets. Text is filled by a coroutine 0.1 s later and is skipped when
 * the achievement and tier are unchanged. Claiming advances the record locally before posting gold
 * and the exported records to the server. On success the gold is added locally and the row
 * refreshes; on failure or timeout the record's reward level is set back to the pre-claim tier and
 * the row is rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementItem : MonoBehaviour
{
	public SpriteText achievementName = null;							//成就名称
	public SpriteText achievementDsc = null;							//成就描述
	public SpriteText rewardVal = null;									//成就奖励
	public SpriteText capText = null;
	public SpriteText receivedText = null;
	public GameObject changeObj;
	public UIProgressBar prog = null;										//成就进度条
	public UIButton recieveBtn = null;									//领取按钮
	public PackedSprite[] stars = null;									//星星
	public PackedSprite myBG = null;
	public int num;														//当前项的索引
	/// <summary>
	/// Static and shared by every row; SetUp adds one each time it shows a receive button.
	/// </summary>
	public static int achieveNum = 0;
	int index = 0;															//成就进行到第几个
	public bool hasRecieveBtn = false;									//是否有接收按钮
	string id = string.Empty;									
	Achievement ach = null;
	AchievementRec rec = null;
	Achievement preAch = null;
	/// <summary>
	/// Starts at -1 so the first coroutine run always writes the description.
	/// </summary>
	int preIndex = -1;
	int goldAdd = 0;
	int preReward;

	public void Refresh()
	{
		// Does nothing until SetUp has run once and stored an id.
		if (id != string.Empty)
		{
			SetUp(id);
		}
	}

	public void SetUp(string _id)
	{
		ach = AchievementMgr.Inst.GetAchivementConfigData(_id);
		rec = AchievementMgr.Inst.GetAchievementRecord(_id);
		id = _id;
		//重新计算一下星星数
		int _curNum = rec.currentNum;
		int _curStar = 0;
		// Checks all three thresholds, so the last one met sets the count. For example, thresholds
		// {10,50,100} with currentNum 60 give _curStar 2.
		for (int i=0;i<3;i++)
		{
			if (_curNum >= ach.starCapacitys[i])
			{
				_curStar = i + 1;
			}
		}

		index = rec.curReward;
		// Capped at 2 because the tier arrays have three slots; after all three stars are claimed
		// (curReward 3), the row keeps showing the third tier.
		index = index > 2 ? 2 : index;

		receivedText.gameObject.SetActive(false);
		// No claim is pending when the claimed count has reached the earned star count. At 3, the
		// row swaps its normal widgets for the "received" text.
		if (rec.curReward >= _curStar)
		{
			recieveBtn.gameObject.SetActive(false);
			hasRecieveBtn = false;
			if (rec.curReward == 3)
			{
				changeObj.SetActive(false);
				receivedText.gameObject.SetActive(true);
			}
		}
		else
		{
			recieveBtn.gameObject.SetActive(true);
			hasRecieveBtn = true;
			achieveNum += 1;
		}

		int _goal = ach.rewards[index];             //所要完成的目标
		// Progress is clamped to the tier threshold. With currentNum 60 and a threshold of 50 this
		// shows "50/50" and a full bar.
		int _cur = rec.currentNum > ach.starCapacitys[index] ? ach.starCapacitys[index] : rec.currentNum;		//当前数值
		// Runs the text update as a coroutine, so the name and description appear 0.1 s after the
		// numbers.
		StartCoroutine(RefreshAchiementTxt(ach, index));

		// The reward amount is stored only as display text; OnReceiveBtn parses it back from here.
		rewardVal.Text = _goal.ToString() + " X ";
		capText.Text = _cur + "/" + ach.starCapacitys[index];
		prog.Value = _cur / (float)ach.starCapacitys[index];

		//重置星星
		for (int i = 0; i < 3; ++i)
		{
			// When no star is earned, all three are off; otherwise the first _curStar stars are
			// on.
			if (0 == _curStar)
			{
				stars[i].PlayAnim("Off");
			}
			else
			{
				if (i <= _curStar - 1)
				{
					stars[i].PlayAnim("On");
				}
				else
				{
					stars[i].PlayAnim("Off");
				}
			}
		}
	}

	IEnumerator RefreshAchiementTxt(Achievement _ach, int _index)
	{
		yield return new WaitForSeconds(0.1f);
		// Skips the localisation lookups when the same achievement and tier are already shown.
		if ((preAch != _ach) || (preIndex != _index))
		{
			if (preAch != _ach)
			{
				achievementName.Text = LanguageManager.Inst.GetText(_ach.name);
			}
			// The description key is the name plus "-desc", formatted with the tier's description
			// entry as its argument.
			achievementDsc.Text = LanguageManager.Inst.GetText(_ach.name + "-desc", new object[] { _ach.descriptions[_index] });
		}

		preAch = _ach;
		preIndex = _index;
	}

	public void SetAnim()
	{
		// Alternates the background animation by row parity.
		if (num % 2 == 0)
		{
			myBG.PlayAnim(0);
		}
		else
		{
			myBG.PlayAnim(1);
		}
	}

	void OnReceiveBtn()
	{
		// Recovers the gold amount by stripping the " X " suffix that SetUp wrote.
		goldAdd = int.Parse(rewardVal.Text.Replace(" X ", string.Empty));
		preReward = index;
		int gold = Player.Instance.Gold + goldAdd;
		// Keeps the posted gold total from going negative.
		if (gold < 0) gold = 0;
		// Advances the record before exporting it, so the posted JSON already includes this claim.
		AchievementMgr.Inst.OnGetReward(id, index + 1);
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("gold", gold.ToString());
		data.Add("achievementRec", AchievementMgr.Inst.ExportAchievementRecDataToJson());
		Player.Instance.PostPlayerData(data, OnSuccess, OnUpgradeFailed, OnOnUpgradeTimeout, true);
	}

	void AchieveRecordRollBack()
	{
		// Rolls back by setting the reward level to the tier index saved in OnReceiveBtn.
		AchievementMgr.Inst.OnGetReward(id, preReward);
	}

	void OnSuccess(object result)
	{
		// Gold is added locally only after the server accepts the post.
		Player.Instance.AddGold(goldAdd);
		SetUp(id);
		// Tells listeners which row changed and that the claimable count may differ.
		Messenger<int>.Broadcast("RefreshSliderArea", num);
		Messenger.Broadcast("RefreshAchieveNum");
		OutUIMgr.Instance.PlayClip("UISuccess");
	}

	void OnUpgradeFailed(object result)
	{
		AchieveRecordRollBack();
		SetUp(id);
	}

	void OnOnUpgradeTimeout()
	{
		AchieveRecordRollBack();
		SetUp(id);
	}
}
