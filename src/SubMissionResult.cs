/*
 * Shows one sub-mission line on a result screen. The description is built from the subtask type
 * and value; after a staggered delay, a star and a new-mark show whether the subtask was
 * completed. A completed star and a new-mark pop in by scaling from zero to double size, and an
 * iTween value tween drives their alpha through ValueTo. ValueToComplete restores full alpha and
 * MoveComplete restores unit scale. A null result hides the description, star and mark.
 */
using System.Collections;
using UnityEngine;

public class SubMissionResult : MonoBehaviour
{
	public PackedSprite ps_newIcon;

	public PackedSprite ps_star;

	public SpriteText text_description;

	private bool missionIsComplete;

	private float moveTime = 0.3f;

	public void Init(MissionEndSubResult _mesr, int index)
	{
		this.ps_star.PlayAnim("Off");
		this.ps_star.Hide(false);
		this.ps_newIcon.Hide(true);
		base.StopAllCoroutines();
		// The delay is staggered per row: row 0 waits 0.3 seconds and row 2 waits 0.3 + 0.5 * 2 =
		// 1.3 seconds. Stopping earlier coroutines lets Init be called again on the same row.
		base.StartCoroutine(this.Init_delay(0.3f + (this.moveTime + 0.2f) * (float)index, _mesr));
		if (_mesr != null)
		{
			this.text_description.Hide(false);
			if (_mesr.subtask.subtaskType == SubtaskType.KillNumber)
			{
				this.text_description.Text = LanguageManager.Inst.GetText(string.Concat(new object[]
				{
					_mesr.subtask.subtaskType,
					"-End"
				}));
			}
			else if (_mesr.subtask.subtaskType == SubtaskType.TimeLimit)
			{
				// Time limits show as mm:ss; a value of 125 gives 02:05.
				int num = _mesr.subtask._value / 60;
				int num2 = _mesr.subtask._value % 60;
				string str = (num >= 10) ? (string.Empty + num) : ("0" + num);
				str += ":";
				str += ((num2 >= 10) ? (string.Empty + num2) : ("0" + num2));
				this.text_description.Text = LanguageManager.Inst.GetText(_mesr.subtask.subtaskType + "-End") + str;
			}
			else
			{
				this.text_description.Text = LanguageManager.Inst.GetText(_mesr.subtask.subtaskType + "-End") + _mesr.subtask._value;
			}
		}
		else
		{
			this.text_description.Hide(true);
		}
	}

	private IEnumerator Init_delay(float delayTime, MissionEndSubResult _mesr)
	{
		yield return new WaitForSeconds(delayTime);
		if (_mesr != null)
		{
			this.missionIsComplete = _mesr.isCompleted;
			string _name = (!_mesr.isCompleted) ? "Off" : "On";
			this.ps_star.PlayAnim(_name);
			// The new-mark shows only when the subtask is both completed and new.
			this.ps_newIcon.Hide(!_mesr.isCompleted || !_mesr.isNew);
			if (_name == "On")
			{
				this.StartMove(this.ps_star);
			}
			if (!this.ps_newIcon.IsHidden())
			{
				this.StartMove(this.ps_newIcon);
			}
			// Alpha goes from 1 down to moveTime (0.3) over 0.3 seconds; the star follows only
			// when the subtask is completed.
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"time",
				0.3f,
				"from",
				1,
				"to",
				this.moveTime,
				"onupdatetarget",
				base.gameObject,
				"onupdate",
				"ValueTo",
				"oncompletetarget",
				base.gameObject,
				"oncomplete",
				"ValueToComplete"
			}));
		}
		else
		{
			this.ps_newIcon.Hide(true);
			this.ps_star.Hide(true);
		}
		yield break;
	}

	private void StartMove(PackedSprite ps)
	{
		ps.transform.localScale = Vector3.zero;
		iTween.ScaleTo(ps.gameObject, iTween.Hash(new object[]
		{
			"scale",
			new Vector3(2f, 2f, 2f),
			"time",
			this.moveTime,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"MoveComplete",
			"easetype",
			iTween.EaseType.linear
		}));
	}

	private void ValueTo(float val)
	{
		Color color = this.ps_newIcon.color;
		color.a = val;
		this.ps_newIcon.Color = color;
		if (this.missionIsComplete)
		{
			this.ps_star.Color = color;
		}
	}

	private void ValueToComplete()
	{
		Color color = this.ps_newIcon.color;
		color.a = 1f;
		this.ps_newIcon.Color = color;
		this.ps_star.Color = color;
	}

	private void MoveComplete()
	{
		this.ps_newIcon.transform.localScale = Vector3.one;
		this.ps_star.transform.localScale = Vector3.one;
	}
}
