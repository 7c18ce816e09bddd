using UnityEngine;
using System.Collections;

/// <summary>
/// Helpers over the game data: unit codes and countries, commander and unit levels, and the
/// positions of things on the battlefield.
/// A unit code is the country letter, the category letter and a number, e.g. "AE1" is a USA
/// soldier and "GF3" a German support; the code without the country letter is the short code.
/// </summary>
public static class DataUtil
{
	// Depth per unit of height: things lower on the screen are nearer the camera and draw in
	// front. The same factor as GeneralUnit.CalibratePosition.
	const float Z_PER_Y = 1e-06f;

	// Second letter of the code for supports (air strikes and the like), built at a point
	// rather than at the base.
	const char SUPPORT_CATEGORY = 'F';

	static int maxCmdLevel = 0;

	#region country
	public static string GetCountryHeadCode(Country _country)
	{
		switch (_country)
		{
		case Country.USA:
			return "A";
		case Country.DE:
			return "G";
		case Country.UK:
			return "B";
		case Country.RUS:
			return "R";
		default:
			Debug.LogWarning("No unit code for country " + _country);
			return "A";
		}
	}

	public static Country GetCountryFromUnitCode(string _unitCode)
	{
		if (string.IsNullOrEmpty(_unitCode))
		{
			return Country.NONE;
		}

		switch (_unitCode[0])
		{
		case 'A':
			return Country.USA;
		case 'G':
			return Country.DE;
		case 'B':
			return Country.UK;
		case 'R':
			return Country.RUS;
		default:
			return Country.NONE;
		}
	}

	/// <summary>
	/// Only the USA and Germany have missions and units.
	/// </summary>
	public static bool IsCountryOpen(Country _country)
	{
		return _country == Country.USA || _country == Country.DE;
	}

	/// <summary>
	/// The side the AI fights for: the USA against Germany, Germany against everyone else.
	/// </summary>
	public static Country AutoConfigEnemyCountry(Country _playerCountry)
	{
		if (_playerCountry == Country.DE)
		{
			return Country.USA;
		}

		return Country.DE;
	}
	#endregion

	#region unit code
	/// <summary>
	/// "AE1" gives "E1".
	/// </summary>
	public static string GetUnitShortCode(string _unitCode)
	{
		if (string.IsNullOrEmpty(_unitCode))
		{
			return _unitCode;
		}

		return _unitCode.Substring(1);
	}

	public static bool IsSupport(string _unitCode)
	{
		return _unitCode != null && _unitCode.Length > 1 && _unitCode[1] == SUPPORT_CATEGORY;
	}

	public static bool IsSupportShortCode(string _shortCode)
	{
		return !string.IsNullOrEmpty(_shortCode) && _shortCode[0] == SUPPORT_CATEGORY;
	}
	#endregion

	#region commander level
	/// <summary>
	/// CmdLevelData holds the total exp a commander has on reaching each level, so a level runs
	/// from its own total up to the next one. Exp below the second level is level 1.
	/// </summary>
	public static int GetCmdLevel(int _exp)
	{
		int level = 1;
		int maxLevel = GetMaxCmdLevel();
		while (level < maxLevel && GetCmdMinTotalExp(level + 1) <= _exp)
		{
			level++;
		}

		return level;
	}

	public static int GetCmdMinTotalExp(int _level)
	{
		if (_level <= 1)
		{
			return 0;
		}

		if (_level > GetMaxCmdLevel())
		{
			_level = GetMaxCmdLevel();
		}

		return BasicAttrManager.instance.GetTotalCmdExpAtLevel(_level);
	}

	/// <summary>
	/// Exp from the start of the level to the next one. The last level has no next one and keeps the
	/// size of the one before, so progress bars still have something to fill.
	/// </summary>
	public static int GetCmdLevelUpExp(int _level)
	{
		int maxLevel = GetMaxCmdLevel();
		if (maxLevel < 2)
		{
			return 1;
		}

		if (_level < 1)
		{
			_level = 1;
		}

		if (_level >= maxLevel)
		{
			_level = maxLevel - 1;
		}

		int need = GetCmdMinTotalExp(_level + 1) - GetCmdMinTotalExp(_level);
		return need > 0 ? need : 1;
	}

	/// <summary>
	/// Exp gained since the start of the level; never negative.
	/// </summary>
	public static int GetOddExp(int _exp, int _level)
	{
		int odd = _exp - GetCmdMinTotalExp(_level);
		return odd > 0 ? odd : 0;
	}

	/// <summary>
	/// The exp at which the highest level is reached.
	/// </summary>
	public static int GetMaxCmdExp()
	{
		return GetCmdMinTotalExp(GetMaxCmdLevel());
	}

	/// <summary>
	/// The highest level listed in CmdLevelData: levels are numbered from 1 without gaps, and the
	/// manager answers int.MaxValue for a level it does not know.
	/// </summary>
	static int GetMaxCmdLevel()
	{
		if (maxCmdLevel == 0)
		{
			int level = 1;
			while (BasicAttrManager.instance.GetTotalCmdExpAtLevel(level + 1) != int.MaxValue)
			{
				level++;
			}

			maxCmdLevel = level;
		}

		return maxCmdLevel;
	}
	#endregion

	#region unit level
	/// <summary>
	/// Unit levels come from the unit's weight (UnitWeightData), 1 to 6.
	/// </summary>
	public static int GetUnitLevel(string _unitCode, int _exp)
	{
		return UnitWeightData.Instance.CalcUnitLevel(_unitCode, _exp);
	}
	#endregion

	#region position
	/// <summary>
	/// A point where a unit may stand: inside the road band (once the battlefield's RoadManager has
	/// set it) and at the depth of its height.
	/// </summary>
	public static Vector3 GetSuitablePos(Vector3 _pos)
	{
		if (RoadManager.RoadUpY > RoadManager.RoadBottomY)
		{
			_pos = RoadManager.ClampPoint(_pos);
		}

		return _pos.GetVisableZ();
	}

	/// <summary>
	/// The point moved to the depth of its height, so that it sorts with the units standing there:
	/// lower on the screen is nearer the camera.
	/// </summary>
	public static Vector3 GetVisableZ(this Vector3 _pos)
	{
		_pos.z = _pos.y * Z_PER_Y;
		return _pos;
	}
	#endregion

	/// <summary>
	/// Key, value, key, value, ... into a Hashtable; a key without a value is dropped.
	/// </summary>
	public static Hashtable Hash(params object[] _args)
	{
		Hashtable hash = new Hashtable(_args.Length / 2);
		if (_args.Length % 2 != 0)
		{
			Debug.LogError("DataUtil.Hash needs key/value pairs; the last key has no value.");
		}

		for (int i = 0; i + 1 < _args.Length; i += 2)
		{
			hash[_args[i]] = _args[i + 1];
		}

		return hash;
	}
}
