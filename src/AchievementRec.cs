/*
 * Per-achievement progress record holding the claimed star count and the current value. Both are
 * kept encoded through EncodeNumber and exchanged as a "reward,num" string.
 */
using System;

public class AchievementRec
{
	int _curReward;											//当前星数
	int _currentNum;											//当前值

	public AchievementRec()
	{
		this.curReward = 0;
		this.currentNum = 0;
	}

	public AchievementRec(int reward,int num)
	{
		this.curReward = reward;
		this.currentNum = num;
	}

	/// <summary>
	/// Parses the "reward,num" text that MyToString produces. A non-numeric or missing field resets
	/// both values to 0.
	/// </summary>
	public AchievementRec(string data)
	{
		string[] subs = data.Split(new char[] { ',' });
		try
		{
			curReward = int.Parse(subs[0]);
			currentNum = int.Parse(subs[1]);
		}
		catch
		{
			curReward = 0;
			currentNum = 0;
		}
	}

	/// <summary>
	/// Reads decode and writes encode, so the backing fields never hold the plain value.
	/// </summary>
	public int curReward
	{
		get
		{
			return EncodeNumber.decode(_curReward);
		}
		set
		{
			_curReward = EncodeNumber.encode(value);
		}
	}

	public int currentNum
	{
		get
		{
			return EncodeNumber.decode(_currentNum);
		}
		set
		{
			_currentNum = EncodeNumber.encode(value);
		}
	}

	/// <summary>
	/// The output format matches what the string constructor parses.
	/// </summary>
	public string MyToString()
	{
		string res = this.curReward.ToString() + "," + this.currentNum.ToString();
		return res;
	}
}
