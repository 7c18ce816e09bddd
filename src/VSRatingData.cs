/*
 * Loads the versus-rating tiers from the VSRatingData text resource once, on first use of
 * VSRatingData, and maps a rank credit to its tier. Each child of the root node supplies id, info,
 * min, max and bonus. The smallest min and largest max across all tiers are kept as the clamping
 * range.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// One tier: an inclusive credit range from minVal to maxVal, with a bonus and an info label.
/// </summary>
public class VSRating
{
    public int id;
    public int minVal;
    public int maxVal;
    public int bonus;
    public string info;
}

public class VSRatingData
{
    private static List<VSRating> myList;
    private static int min;
    private static int max;

    static VSRatingData()
    {
        myList = new List<VSRating>();
        LoadVSRatingData();
    }

    public static List<VSRating> VSRatingList { get { return myList; } }

    private static void LoadVSRatingData()
    {
        myList.Clear();

        XmlDocument doc = new XmlDocument();
        // With no resolver set, external resources referenced by the XML are not fetched while
        // parsing.
        doc.XmlResolver = null;
        string xtext = Util.GetRecourceText("VSRatingData");
        doc.LoadXml(xtext);
        XmlNode rootNode = doc.ChildNodes[0];
        min = int.MaxValue;
        max = int.MinValue;
        foreach(XmlNode node in rootNode.ChildNodes)
        {
            VSRating vsRating = new VSRating();
            // Every attribute must be present and the numeric ones must parse, otherwise loading
            // throws.
            vsRating.id = int.Parse(node.Attributes["id"].Value);
            vsRating.info = node.Attributes["info"].Value;
            vsRating.minVal = int.Parse(node.Attributes["min"].Value);
            vsRating.maxVal = int.Parse(node.Attributes["max"].Value);
            vsRating.bonus = int.Parse(node.Attributes["bonus"].Value);
            min = Mathf.Min(min, vsRating.minVal);
            max = Mathf.Max(max, vsRating.maxVal);
            myList.Add(vsRating);
        }
    }

    public static VSRating GetVSRating(int _curRankCredit)
    {
        // Credits outside all tiers are clamped to the overall range, then the first tier whose
        // inclusive range holds the value is returned. With tiers 0-99 and 100-199, -5 maps to the
        // first tier and 250 to the second. Null is returned if no tier covers the clamped value.
        if(_curRankCredit < min)
        {
            _curRankCredit = min;
        }
        else if(_curRankCredit > max)
        {
            _curRankCredit = max;
        }
        VSRating _vsRating = null;
        foreach (VSRating vsrating in myList)
        {
            if (_curRankCredit >= vsrating.minVal && _curRankCredit <= vsrating.maxVal)
            {
                _vsRating = vsrating;
                break;
            }
        }

        return _vsRating;
    }
}
