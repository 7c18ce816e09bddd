/*
 * Loads enemy wave settings from two XML resources, mission waves and endless waves, into tables
 * split between DE and all other countries; lookups choose a table by the opposing country. Each
 * WaveDataItem holds weighted normal and support unit lists with per-unit wait times.
 * GetNormalCode and GetSupportCode draw a weighted random unit among those whose wait has passed
 * and stamp its pick time. An interval ratio, lowered by DecreaseCreateInterval and reset by
 * ResetCreateTime, scales normal-unit timing and weights.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// One candidate unit. probability is a relative weight, and waitTime is the number of seconds
/// after this code was last picked before its weight counts again.
/// </summary>
public class EnemyProbability
{
	public string unitCode;
	public int probability;
	public int waitTime;

	public override string ToString()
	{
		return string.Format("[EnemyProbability]unitCode :" + unitCode + "  probability:" + probability +"  waitTime:" + waitTime);
	}
}


public class WaveDataItem
{
	private string id;
	private int unitLevel;
	private float normalCreateInterval;
	private float supportCreateInterval;
	private int normalAmount;
	//普通兵的概率和时间权重
	private List<EnemyProbability> normalList;
	//支援兵的概率和时间权重
	private List<EnemyProbability> supportList;

	//上一次创建时间
	private float[] lastCreateNormalTime;
	/// <summary>
	/// Both timestamp arrays run parallel to their lists by index and are rebuilt whenever a list
	/// is set.
	/// </summary>
	private float[] lastCreateSupportTime;

	//滅堡行動 減少出兵時間延遲
	private float decreaseCreateIntervalDelay = float.MaxValue;
	//滅堡行動 减少出兵時間間隔
	private float decreaseInterval = float.MaxValue;
	//滅堡行動 每次出兵时间比率 
	private float decreasePercentValue = 5f;
	//出兵时间间隔比率
	private float intervalRatio = 1f;

	public string Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	public int UnitLevel
	{
		get
		{
			return unitLevel;
		}
		set
		{
			this.unitLevel = value;
		}
	}

	/// <summary>
	/// The getter applies intervalRatio while the setter stores the raw value, e.g. 10 stored at
	/// ratio 0.5 reads as 5. SupportCreateInterval is never scaled.
	/// </summary>
	public float NormalCreateInterval
	{
		get
		{
			return normalCreateInterval * intervalRatio;
		}
		set
		{
			normalCreateInterval = value;
		}
	}

	public float SupportCreateInterval
	{
		get
		{
			return supportCreateInterval;
		}
		set
		{
			supportCreateInterval = value;
		}
	}

	public int NormalAmount
	{
		get
		{
			return normalAmount;
		}
		set
		{
			this.normalAmount = value;
		}
	}

	/// <summary>
	/// These three decrease values keep their defaults unless the XML item carries decCID, decI or
	/// decPV.
	/// </summary>
	public float DecreaseCreateIntervalDelay
	{
		get
		{
			return decreaseCreateIntervalDelay;
		}
		set
		{
			decreaseCreateIntervalDelay = value;
		}
	}

	public float DecreaseInterval
	{
		get
		{
			return decreaseInterval;
		}
		set
		{
			decreaseInterval = value;
		}
	}

	/// <summary>
	/// The percentage of the base ratio removed per DecreaseCreateInterval call, 5 by default.
	/// </summary>
	public float DecreasePercenValue
	{
		get
		{
			return decreasePercentValue;
		}
		set
		{
			decreasePercentValue = value;
		}

	}

	public float IntervalRatio
	{
		get
		{
			return intervalRatio;
		}
	}

	public List<EnemyProbability> NormalList
	{
		get
		{
			return normalList;
		}
	}

	public List<EnemyProbability> SupportList
	{
		get
		{
			return supportList;
		}
	}

	/// <summary>
	/// Keeps the given list itself and starts every entry's wait clock at the current Time.time, so
	/// no entry counts by weight until its waitTime has elapsed.
	/// </summary>
	public void SetNormalList(List<EnemyProbability> _list)
	{
		normalList = _list;

		lastCreateNormalTime = new float[_list.Count];
		for (int i = 0; i < normalList.Count; i++)
		{
			lastCreateNormalTime[i] = Time.time;
		}
	}

	/// <summary>
	/// Same as SetNormalList, for the support list and its clocks.
	/// </summary>
	public void SetSupportList(List<EnemyProbability> _list)
	{
		supportList = _list;
		lastCreateSupportTime = new float[_list.Count];
		for (int i = 0; i < supportList.Count; i++)
		{
			lastCreateSupportTime[i] = Time.time;
		}
	}

	/// <summary>
	/// Restores ratio 1 and restarts every wait clock. Arrays not yet created are skipped. It also
	/// reseeds Unity's random generator with the frame count.
	/// </summary>
	public void ResetCreateTime()
	{
		intervalRatio = 1f;
		if (lastCreateNormalTime != null)
		{
			for (int i = 0; i < lastCreateNormalTime.Length; i++)
			{
				lastCreateNormalTime[i] = Time.time;
			}
		}
		if (lastCreateSupportTime != null)
		{
			for (int i = 0; i < lastCreateSupportTime.Length; i++)
			{
				lastCreateSupportTime[i] = Time.time;
			}
		}
		Random.seed = Time.frameCount;
	}

	//滅堡行動  降低出兵間隔時間
	public bool DecreaseCreateInterval()
	{
		intervalRatio -= decreasePercentValue * 0.01f;
		if (intervalRatio < 0.1f)
		{
			intervalRatio = 0.1f;
			return false;
		}
		return true;
	}

	public void SetIntervalRatio(float _intervalRatio)
	{
		intervalRatio = _intervalRatio;
	}

	/// <summary>
	/// Normal codes first, then support codes; duplicates are kept. Both lists must already be set.
	/// </summary>
	public List<string> GetAllUnitList()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < normalList.Count; i++)
		{
			list.Add(normalList[i].unitCode);
		}
		for (int i = 0; i < supportList.Count; i++)
		{
			list.Add(supportList[i].unitCode);
		}
		return list;
	}

	#region 获取单位UnitCode
	/// <summary>
	/// Builds cumulative weights over ready entries only; an entry is ready when the time since its
	/// last pick reaches waitTime*intervalRatio. E.g. ready weights 30 and 70 give thresholds 30
	/// and 100, and a roll of 45 picks the second. Scaling every ready weight by the same ratio
	/// leaves the relative odds unchanged. An empty list returns null.
	/// </summary>
	public string GetNormalCode()
	{
		string code = null;
		int len = normalList.Count;

		if (len > 0)
		{
			float curTime = Time.time;
			float[] probability = new float[len];

			float sum = 0;
			for (int i = 0; i < len; i++)
			{
				if ((curTime - lastCreateNormalTime[i]) >= (normalList[i].waitTime * intervalRatio))
				{
					sum += normalList[i].probability * intervalRatio;
					probability[i] = sum;
				}
				else
				{
					probability[i] = 0;
				}
			}

			// No entry is ready, or all ready weights are zero. The entry with the smallest
			// remaining wait is picked and stamped (ties keep the earliest index), so this branch
			// returns a code.
			if (sum == 0)
			{
				int maxInter = 0;
				float interval = float.MaxValue;
				for (int i = 0; i < len; i++)
				{
					float diff = curTime - lastCreateNormalTime[i];
					float temp = normalList[i].waitTime * intervalRatio - diff;
					if (temp < interval)
					{
						interval = temp;
						maxInter = i;
					}
				}
				code = normalList[maxInter].unitCode;
				lastCreateNormalTime[maxInter] = curTime;
			}
			else
			{
				// The roll is compared against the cumulative thresholds in order. Entries that
				// are not ready hold 0 and can never match, since the roll is not below 0.
				float temp = Random.Range(0f, sum);
				for (int i = 0; i < len; i++)
				{
					if (temp < probability[i])
					{
						code = normalList[i].unitCode;
						//更新生成時間
						lastCreateNormalTime[i] = curTime;

						break;
					}
				}
			}
		}
		return code;
	}

	/// <summary>
	/// Same selection as GetNormalCode, but wait times and weights are used unscaled by
	/// intervalRatio.
	/// </summary>
	public string GetSupportCode()
	{
		string code = null;
		int len = supportList.Count;

		if (len > 0)
		{
			float curTime = Time.time;
			float[] probability = new float[len];

			float sum = 0;
			for (int i = 0; i < len; i++)
			{
				if (curTime - lastCreateSupportTime[i] >= supportList[i].waitTime)
				{
					sum += supportList[i].probability;
					probability[i] = sum;
				}
				else
				{
					probability[i] = 0;
				}
			}

			if (sum == 0)
			{
				int maxInter = 0;
				float interval = float.MaxValue;
				for (int i = 0; i < len; i++)
				{
					float diff = curTime - lastCreateSupportTime[i];
					float temp = supportList[i].waitTime - diff;
					if (temp < interval)
					{
						interval = temp;
						maxInter = i;
					}
				}
				code = supportList[maxInter].unitCode;
				lastCreateSupportTime[maxInter] = curTime;
			}
			else
			{
				float temp = Random.Range(0f, sum);
				for (int i = 0; i < len; i++)
				{
					if (temp < probability[i])
					{
						code = supportList[i].unitCode;

						//更新生成時間
						lastCreateSupportTime[i] = curTime;

						break;
					}
				}
			}
		}
		return code;
	}
	#endregion

	public void LogData()
	{ }
}


//关卡兵种配置
public class WaveDataManager
{
	/// <summary>
	/// Tables keyed by item id: one pair for missions and one for endless waves, each split into DE
	/// and everything else.
	/// </summary>
	private Dictionary<string, WaveDataItem> dataDic_DE = new Dictionary<string, WaveDataItem>();
	private Dictionary<string, WaveDataItem> dataDic_Other = new Dictionary<string, WaveDataItem>();
	private Dictionary<string, WaveDataItem> endless_dataDic_DE = new Dictionary<string, WaveDataItem>();
	private Dictionary<string, WaveDataItem> endless_dataDic_Other = new Dictionary<string, WaveDataItem>();

	/// <summary>
	/// Both resources are parsed once, on first access to Instance.
	/// </summary>
	private WaveDataManager()
	{
		LoadData();
		LoadEndlessData();
	}

	private static WaveDataManager _instance = null;
	public static WaveDataManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new WaveDataManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// If the chosen country table is empty, the other table is used and an error is logged. A
	/// missing id logs an error and falls back to id "1", and if "1" is also absent the indexer
	/// throws KeyNotFoundException.
	/// </summary>
	public WaveDataItem GetNormalDataItem(string missionID)
	{
		Dictionary<string, WaveDataItem> data = null;
		data = (GlobalStateKeeper.Instance.OppositeCountry == Country.DE) ? dataDic_DE : dataDic_Other;

		WaveDataItem item = null;
		if (data.Count == 0)
		{
			data = (GlobalStateKeeper.Instance.OppositeCountry == Country.DE) ? dataDic_Other : dataDic_DE;
			Debug.LogError(GlobalStateKeeper.Instance.OppositeCountry + "  Did not config user other instead!");
		}

		if (!data.TryGetValue(missionID, out item))
		{
			Debug.LogError(GlobalStateKeeper.Instance.OppositeCountry + "    missionID :" + missionID + "      Wave data  did not config !!!!!");
			item = data["1"];
		}
		return item;
	}

	#region endless
	/// <summary>
	/// The wave index is looked up as its decimal string. There is no empty-table fallback, only
	/// the fallback to "1".
	/// </summary>
	public WaveDataItem GetEndlessDataItem(int waveIndex)
	{
		Dictionary<string, WaveDataItem> data = null;
		data = (GlobalStateKeeper.Instance.OppositeCountry == Country.DE) ? endless_dataDic_DE : endless_dataDic_Other;

		WaveDataItem item = null;
		string key = waveIndex.ToString();
		if (!data.TryGetValue(key, out item))
		{
			Debug.LogError("waveIndex :" + waveIndex + "      Wave data  did not config !!!!!");
			item = data["1"];
		}
		return item;
	}
	#endregion

	#region Load Data
	private void LoadData()
	{
		LoadDataToDic(dataDic_DE, dataDic_Other, "MissionWaveData");
	}

	private void LoadEndlessData()
	{
		LoadDataToDic(endless_dataDic_DE, endless_dataDic_Other, "EndlessWaveData");
	}

	/// <summary>
	/// Expects the first root node to contain country groups. A group named DE fills the DE table
	/// and any other name fills the shared other table, so several non-DE groups merge. Each group
	/// child is an item with id and enemyLevel attributes. Items contain Enemys (time, amount) and
	/// Supports (time) elements whose children carry unitCode, probability and waitTime.
	/// </summary>
	private void LoadDataToDic(Dictionary<string, WaveDataItem> _data_DE, Dictionary<string, WaveDataItem> _data_Other, string _fileName)
	{
		_data_DE.Clear();
		_data_Other.Clear();

		XmlDocument doc = new XmlDocument();
		string xmlContent = Util.GetRecourceText(_fileName);
		doc.LoadXml(xmlContent);

		XmlNode xmlNode = doc.ChildNodes[0];
		foreach (XmlNode data in xmlNode.ChildNodes)
		{
			Dictionary<string, WaveDataItem> curdataDic = null;
			if (data.Name == "DE")
			{
				curdataDic = _data_DE;
			}
			else
			{
				curdataDic = _data_Other;
			}

			foreach (XmlNode item in data.ChildNodes)
			{
				// These attributes are required. A missing one throws NullReferenceException and a
				// non-integer throws FormatException, which aborts the whole load.
				string id = item.Attributes["id"].Value;
				int enemyLevel = int.Parse(item.Attributes["enemyLevel"].Value);
				int normalCreateInterval = 0;
				int normalAmount = 0;
				int supportCreateInterval = 0;
				List<EnemyProbability> normalList = new List<EnemyProbability>();
				List<EnemyProbability> supportList = new List<EnemyProbability>();

				foreach (XmlNode obj in item.ChildNodes)
				{
					if (obj.Name == "Enemys")
					{
						normalCreateInterval = int.Parse(obj.Attributes["time"].Value);
						normalAmount = int.Parse(obj.Attributes["amount"].Value);
						foreach (XmlNode obj1 in obj.ChildNodes)
						{

							EnemyProbability enemyItem = new EnemyProbability();
							enemyItem.unitCode = obj1.Attributes["unitCode"].Value;
							enemyItem.probability = int.Parse(obj1.Attributes["probability"].Value);
							enemyItem.waitTime = int.Parse(obj1.Attributes["waitTime"].Value);
							// Wait times are scaled by the global ratio and rounded up, e.g. 7 at
							// ratio 0.5 becomes 4.
							enemyItem.waitTime = Mathf.CeilToInt(enemyItem.waitTime * EtceteraValue.createNormalTimeRatio);
							normalList.Add(enemyItem);

						}
					}
					else if (obj.Name == "Supports")
					{
						supportCreateInterval = int.Parse(obj.Attributes["time"].Value);
						foreach (XmlNode obj1 in obj.ChildNodes)
						{
							EnemyProbability enemyItem = new EnemyProbability();
							enemyItem.unitCode = obj1.Attributes["unitCode"].Value;
							enemyItem.probability = int.Parse(obj1.Attributes["probability"].Value);
							enemyItem.waitTime = int.Parse(obj1.Attributes["waitTime"].Value);
							enemyItem.waitTime = Mathf.CeilToInt(enemyItem.waitTime * EtceteraValue.createSupportTimeRatio);
							supportList.Add(enemyItem);

						}
					}
				}

				// Intervals are scaled the same way; if the Enemys or Supports element is missing,
				// its interval stays 0.
				normalCreateInterval = Mathf.CeilToInt(normalCreateInterval * EtceteraValue.createNormalTimeRatio);
				supportCreateInterval = Mathf.CeilToInt(supportCreateInterval * EtceteraValue.createSupportTimeRatio);

				WaveDataItem waveDataItem = new WaveDataItem();
				waveDataItem.Id = id;
				waveDataItem.UnitLevel = enemyLevel;
				waveDataItem.NormalCreateInterval = normalCreateInterval;
				waveDataItem.NormalAmount = normalAmount;
				waveDataItem.SupportCreateInterval = supportCreateInterval;
				// Setting the lists stamps every wait clock with the load time, so callers reset
				// them with ResetCreateTime before play.
				waveDataItem.SetNormalList(normalList);
				waveDataItem.SetSupportList(supportList);

				// Optional attributes are parsed with the invariant culture so that "0.5" reads
				// the same under any locale; absent ones keep the item's defaults.
				XmlAttribute decCIDAttr = item.Attributes["decCID"];
				XmlAttribute decIAttr = item.Attributes["decI"];
				XmlAttribute decPVAttr = item.Attributes["decPV"];
				if (decCIDAttr != null)
				{
					waveDataItem.DecreaseCreateIntervalDelay = float.Parse(decCIDAttr.Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (decIAttr != null)
				{
					waveDataItem.DecreaseInterval = float.Parse(decIAttr.Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (decPVAttr != null)
				{
					waveDataItem.DecreasePercenValue = float.Parse(decPVAttr.Value, System.Globalization.CultureInfo.InvariantCulture);
				}

				// Indexer assignment lets a later item with the same id replace an earlier one in
				// the same table.
				curdataDic[id] = waveDataItem;

			}
		}
	}
	#endregion
}
