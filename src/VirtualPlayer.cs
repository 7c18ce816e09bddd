/*
 * Holds one match participant's profile and converts it to and from a flat JSON object whose
 * values are all strings; the room manager ships players between clients this way through Photon
 * custom properties. Instances are built from the local Player or parsed from ToString output, and
 * setters let a robot copy be rewritten.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class VirtualPlayer
{
	#region VARIABLE

	private string playerName;
	private int level;
	private Country country;
	private int rankCredit;
	private int totalGames;
	private string techSysStr;
	private bool isReady;
	private int randomMap;
	private string id = string.Empty;

	#endregion

	private VirtualPlayer()
	{
	}

	public VirtualPlayer(Player _player)
	{
		id = _player.UserId == null ? string.Empty : _player.UserId;
		isReady = false;
			
		playerName = _player.playerName;
		level = _player.Level;
		country = _player.Country;
		rankCredit = _player.RankCredit;
		totalGames = _player.TotalGameTimes;
		GenerateRandomMap ();
	}

	/// <summary>
	/// When parsing yields null every field keeps its default; otherwise each key must be present,
	/// since a missing one makes ToString on null throw.
	/// </summary>
	public VirtualPlayer (string str)
	{
		Hashtable ht = MiniJsonExtensions.hashtableFromJson (str);
		if (ht != null) {
			playerName = ht ["name"].ToString ();
			level = int.Parse (ht ["level"].ToString ());
			country = (Country)System.Enum.Parse (typeof(Country), ht ["country"].ToString ());
			id = ht ["id"].ToString ();
			rankCredit = int.Parse (ht ["rankCredit"].ToString ());
			totalGames = int.Parse (ht ["totalGames"].ToString ());
			techSysStr = ht ["techSysStr"].ToString ();
			isReady = bool.Parse (ht ["isReady"].ToString ());
			randomMap = int.Parse (ht ["randomMap"].ToString ());
		}
	}

	#region INTERFACE

	public int RankCredit {
		get {
			return rankCredit;
		}
		set {
			rankCredit = value;
		}
	}

	public int TotalGames { get { return totalGames; } }

	public string TechSys {
		get {
			return techSysStr;
		}
		set {
			techSysStr = value;
		}
	}

	public int RandomMap { get { return randomMap;} }

	public string ID {
		get {
			return id;
		}
	}

	public string PlayerName {
		get {
			return playerName;
		}
		set {
			playerName = value;
		}
	}

	public int Level {
		get {
			return level;
		}
		set {
			level = value;
		}
	}

	public Country Country {
		get {
			return country;
		}
		set {
			country = value;
		}
	}

	public void setID (string id)
	{
		this.id = id;
	}

	public bool IsReady {
		get {
			return isReady;
		}
		set {
			isReady = value;
		}
	}
	#endregion

	#region UTILITY

	/// <summary>
	/// Seeded with whole seconds since level load, so calls within the same second pick the same
	/// map; the value is 0 to 3 and is also pushed to BattleManager.
	/// </summary>
	public void GenerateRandomMap ()
	{
		System.Random ran = new System.Random ((int)Time.timeSinceLevelLoad);
		randomMap = ran.Next (0, 4);
		BattleManager.Inst.RandomMap = randomMap;
	}

	/// <summary>
	/// Every value is stored as a string, matching the Parse calls in the string constructor.
	/// </summary>
	public override string ToString ()
	{
		Hashtable ht = new Hashtable ();

		ht ["name"] = playerName;
		ht ["level"] = level.ToString ();
		ht ["country"] = country.ToString ();
		ht ["id"] = id.ToString ();
		ht ["rankCredit"] = rankCredit.ToString ();
		ht ["totalGames"] = totalGames.ToString ();
		ht ["techSysStr"] = techSysStr;
		ht ["isReady"] = isReady.ToString ();
		ht ["randomMap"] = randomMap.ToString ();
		return MiniJsonExtensions.toJson (ht);
	}

	#endregion
}
