// Stand-in for the system-font text plug-in: a label that keeps its text, font size and colour.
using UnityEngine;

// The pixel width is estimated: each character of the longest line is half the font size wide.
[StandIn]
public class SysFontText : MonoBehaviour {
	string text = "";
	int fontSize = 24;
	Color fontColor = Color.white;

	public string Text {
		get { return text; }
		set { text = value; }
	}

	public int FontSize {
		get { return fontSize; }
		set { fontSize = value; }
	}

	public Color FontColor {
		get { return fontColor; }
		set { fontColor = value; }
	}

	public int TextWidthPixels { get { return System.Math.Max(0, SpriteText.LongestLine(text) * fontSize / 2); } }

	public void UpdateScale() { }
}
