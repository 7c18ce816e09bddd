/*
 * Animates the commander experience bar after a reward. StartUI computes the bar's start and
 * target fractions within the current level and returns that level if the reward crosses a level
 * boundary, else -1. The component stays disabled until Invoke enables it 0.5 s later. Update then
 * fills bar_exp at barSpeed per second, rolling over one level at a time until curLevel reaches
 * nextLevel, then fills to the final fraction. Finally it writes the label from total exp,
 * broadcasts "CmdExpProgressCompleted" with nextLevel and the reward, and disables itself.
 */
using UnityEngine;

public class CmdLevelUpProgress : MonoBehaviour {
	public SpriteText label_exp;
	public SpriteText label_level;
	public SpriteText label_nextLevel;
	public UIProgressBar bar_exp;
	public UIProgressBar bar_preExp;
	Reward reword;
	int fromExp;
	int addExp;
	int curLevel;
	int nextLevel;
	int curLevelOddExp;
	int curLevelUpNeedExp;
	float endProgressValue;//不是本等级的经验上限，而是来自服务器的增加值对应的比例
	float startProgressValue;
	float barSpeed = 0.6f;

	/// <summary>
	/// Update stays off until StartUI has set the fields and the delayed Enabled call fires.
	/// </summary>
	void Awake() {
		enabled = false;
	}

	/// <summary>
	/// _fromExp 已有的玩家经验 
	/// </summary>
	public int StartUI(int _fromExp, Reward _reword) {
		if (_fromExp < 0) {
			_fromExp = 0;
		}
		reword = _reword;
		fromExp = _fromExp;
		addExp = reword.expAdd;
		curLevel = DataUtil.GetCmdLevel(fromExp);
		nextLevel = DataUtil.GetCmdLevel(fromExp + addExp);
		curLevelUpNeedExp = DataUtil.GetCmdLevelUpExp(curLevel);
		curLevelOddExp = DataUtil.GetOddExp(fromExp, curLevel);
		// Example: holding 40 of the 100 needed gives a start fraction of 0.4.
		startProgressValue = (float)curLevelOddExp / curLevelUpNeedExp;
		endProgressValue = (float)DataUtil.GetOddExp(fromExp + addExp, curLevel) / curLevelUpNeedExp;
		// The target never exceeds a full bar, even when the gain reaches past this level.
		endProgressValue = Mathf.Min(endProgressValue, 1);
		bar_exp.Value = startProgressValue;
		bar_preExp.Value = endProgressValue;
		// Level 60 is treated as the cap, so no next level is shown.
		if (curLevel < 60) {
			label_exp.Text = curLevelOddExp + "/" + curLevelUpNeedExp;
			label_nextLevel.Text = "Level " + (curLevel + 1);
		} else {
			label_exp.Text = curLevelOddExp + "/ -- ";
			label_nextLevel.Text = "Level MAX";
		}
		label_level.Text = "Level " + curLevel;

		// Enabled is called by name, so renaming that method silently stops the animation.
		this.Invoke("Enabled", 0.5f);
		return nextLevel > curLevel? curLevel : -1;
	}

	void Enabled() {
		this.enabled = true;
	}

	// Update is called once per frame
	void Update() {
		if (curLevel != nextLevel) {
			// On a full bar it moves to the next level and resets the bar to 0, and the increment
			// below still applies in the same frame.
			if (bar_exp.Value >= 1) {
				curLevel++;
				curLevelUpNeedExp = DataUtil.GetCmdLevelUpExp(curLevel);
				curLevelOddExp = 0;
				endProgressValue = (float)DataUtil.GetOddExp(fromExp + addExp, curLevel) / curLevelUpNeedExp;
				endProgressValue = Mathf.Min(endProgressValue, 1);
				bar_exp.Value = 0;
				bar_preExp.Value = endProgressValue;
				label_level.Text = "Level " + curLevel;
				string nextLevelText = "Level ";
				nextLevelText += curLevel < 60 ? (curLevel + 1).ToString() : "--";
				label_nextLevel.Text = nextLevelText;
			}
			bar_exp.Value += Time.deltaTime * barSpeed;
			label_exp.Text = (int)(curLevelUpNeedExp * bar_exp.Value) + "/" + curLevelUpNeedExp;
		} else if (bar_exp.Value < endProgressValue) {
			bar_exp.Value += Time.deltaTime * barSpeed;
			label_exp.Text = (int)(curLevelUpNeedExp * bar_exp.Value) + "/" + curLevelUpNeedExp;
		} else {
			if (curLevel < 60) {
				label_exp.Text = fromExp + addExp - DataUtil.GetCmdMinTotalExp(curLevel) + "/" + DataUtil.GetCmdLevelUpExp(curLevel);
			} else {
				label_exp.Text = fromExp + addExp - DataUtil.GetCmdMinTotalExp(curLevel) + "/ -- ";
			}
			Messenger<int, Reward>.Broadcast("CmdExpProgressCompleted", nextLevel, reword);
			enabled = false;
		}
	}
}
