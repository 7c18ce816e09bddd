/*
 * Pairs a colour with a status label. The three shared styles Pass, Fail and Ongoing are built
 * here, and because the constructor is protected, other styles need a subclass.
 */
using UnityEngine;

[System.Serializable]
public class TestResultStyle {
	public Color color = Color.white;
	public string statusMsg = "This bird is no more.  It has ceased to be.";

	protected TestResultStyle(Color c, string m) {
		color = c;
		statusMsg = m;
	}

	public static TestResultStyle Pass = new TestResultStyle(new Color(0f, 0.75f, 0f, 1f), "PASS");
	public static TestResultStyle Fail = new TestResultStyle(new Color(1f, 0.25f, 0.25f, 1f), "FAIL");
	public static TestResultStyle Ongoing = new TestResultStyle(new Color(0.85f, 0.85f, 0f, 1f), "...");
}
