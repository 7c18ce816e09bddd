/*
 * Lazily created singleton. On first access it parses the EndlessAward XML resource into a map
 * from wave index to silver and command-experience rewards. GetEndlessAward clamps the index and
 * returns a zero award for waves not in the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class EndlessAwardData
{
	private Dictionary<int, EndlessAward> awards = new Dictionary<int, EndlessAward>();


	private EndlessAwardData() {
		LoadAward();
	}
	
	private static EndlessAwardData _instance = null;
	/// <summary>
	/// 获取单例对象
	/// </summary>
	/// <value>The instance.</value>
	public static EndlessAwardData instance
	{
		get 
		{
			if (_instance == null) {
			    _instance = new EndlessAwardData();
			}
			return _instance;
		}
	}
	
	void LoadAward()
	{
		awards.Clear();
		string awardXML = Util.GetRecourceText("EndlessAward");
		XmlDocument awardDoc = new XmlDocument();
		awardDoc.LoadXml(awardXML);
		
		XmlNode root = awardDoc.ChildNodes[0];
		foreach (XmlNode awardNode in root.ChildNodes)
		{
		   
			EndlessAward award  = new EndlessAward();
			award.silver = int.Parse(awardNode.Attributes["silver"].Value);
			award.cmdExp = int.Parse(awardNode.Attributes["cmdExp"].Value);
			// A repeated waveIndex overwrites the earlier entry. A missing attribute or a
			// non-numeric value throws while loading.
			awards[int.Parse(awardNode.Attributes["waveIndex"].Value)] = award;
			
		}
		
	}
	
	public EndlessAward GetEndlessAward(int _waveIndex)
	{
		// Negative indices read wave 0. An unknown wave gets a new zero award rather than null.
		if (_waveIndex < 0)
        {
            _waveIndex = 0;
        }
		EndlessAward data;
		if (!awards.TryGetValue(_waveIndex, out data))
		{
			data = new EndlessAward();
			data.cmdExp = 0;
			data.silver = 0;
		}
		return data;
	}
	
}
