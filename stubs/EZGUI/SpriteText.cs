// Stand-in for the sprite UI toolkit plug-in: a text label that keeps its text, colour, size and visibility.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

// Widths are estimated: each character of the longest line is half the character size wide.
[StandIn]
public class SpriteText : MonoBehaviour {
	public float characterSize = 1f;
	public Color color = Color.white;
	string text = "";
	bool hidden;
	bool clipping;
	Rect3D clippingRect;

	// The toolkit's colour tag, a colour as the engine writes it ("RGBA(0.000, 1.000, 0.000, 1.000)"), colours the text
	// after it: the label keeps the text without the tag and takes its colour.
	static readonly Regex ColorTag = new Regex(@"RGBA\(([-\d.]+), ([-\d.]+), ([-\d.]+), ([-\d.]+)\)");

	public string Text {
		get { return text; }
		set {
			text = value == null ? null : ColorTag.Replace(value, m => {
				float[] c = new float[4];
				for (int i = 0; i < 4; i++) c[i] = float.Parse(m.Groups[i + 1].Value, CultureInfo.InvariantCulture);
				color = new Color(c[0], c[1], c[2], c[3]);
				return "";
			});
		}
	}

	public Color Color {
		get { return color; }
		set { color = value; }
	}

	public Rect3D ClippingRect {
		get { return clippingRect; }
		set { clippingRect = value; clipping = true; }
	}

	// Outside the clipping rectangle, once one is set.
	public bool Clipped { get { return clipping && !clippingRect.Contains(transform.position); } }

	public float TotalWidth { get { return GetScreenWidth(text); } }

	public float GetScreenWidth(string s) { return LongestLine(s) * characterSize * 0.5f; }

	public virtual void Hide(bool tf) { hidden = tf; }

	public bool IsHidden() { return hidden; }

	public void SetCharacterSize(float size) { characterSize = size; }

	public void SetColor(Color c) { color = c; }

	internal static int LongestLine(string s) {
		if (string.IsNullOrEmpty(s)) return 0;
		int longest = 0;
		foreach (string line in s.Split('\n')) {
			if (line.Length > longest) longest = line.Length;
		}
		return longest;
	}
}
