/*
 * Holds the scroll positions, selected index and labels of a results view.
 */
using UnityEngine;

[System.Serializable]
public class TestResultsViewState {
	public Vector2 innerScrollPosition;
	public Vector2 outerScrollPosition;
	public int selectedIndex;
	public string[] labels = new string[0];
}
