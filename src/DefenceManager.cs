using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds the defensive position under a drag point and highlights it while the drag goes on. A
/// position can also be highlighted on its own, e.g. by the tutorial; that one stays lit through
/// drags.
/// </summary>
public class DefenceManager : MonoBehaviour {

	#region singleton
	private static DefenceManager _instance = null;

	public static DefenceManager Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType (typeof(DefenceManager)) as DefenceManager;
				if (!_instance) {
					GameObject go = new GameObject ("DefenceManager");
					_instance = go.AddComponent<DefenceManager> ();
				}
			}
			return _instance;
		}
	}
	#endregion

	private List<Defence> defences = null;
	private Defence detectedDefence = null;
	private Defence highlightedDefence = null;

	void OnDestroy ()
	{
		if (defences != null) {
			defences.Clear ();
		}
		_instance = null;
	}

	/// <summary>
	/// Positions are collected from the scene on first use, and again if one has been destroyed.
	/// </summary>
	private List<Defence> GetDefences ()
	{
		bool needRefresh = defences == null;
		if (!needRefresh) {
			foreach (Defence d in defences) {
				if (d == null) {
					needRefresh = true;
					break;
				}
			}
		}
		if (needRefresh) {
			defences = new List<Defence> ();
			foreach (Object obj in FindObjectsOfType (typeof(Defence))) {
				defences.Add ((Defence)obj);
			}
		}
		return defences;
	}

	/// <summary>
	/// The position of the given side that holds the point, or null. The found position is lit,
	/// and the one found before is put out.
	/// </summary>
	public Defence DetectDefence (Vector3 worldPoint, BattleSite site)
	{
		Defence found = null;
		foreach (Defence d in GetDefences ()) {
			if (d.site == site && d.Contains (worldPoint)) {
				found = d;
				break;
			}
		}

		if (found != detectedDefence) {
			if (detectedDefence != null && detectedDefence != highlightedDefence) {
				detectedDefence.Highlight (false);
			}
			if (found != null) {
				found.Highlight (true);
			}
			detectedDefence = found;
		}
		return found;
	}

	public void EndDetect ()
	{
		if (detectedDefence != null && detectedDefence != highlightedDefence) {
			detectedDefence.Highlight (false);
		}
		detectedDefence = null;
	}

	/// <summary>
	/// Lights one position and puts out the one lit before; null puts it out.
	/// </summary>
	public void HighlightDefence (Defence defence)
	{
		if (highlightedDefence == defence) {
			return;
		}
		if (highlightedDefence != null && highlightedDefence != detectedDefence) {
			highlightedDefence.Highlight (false);
		}
		highlightedDefence = defence;
		if (highlightedDefence != null) {
			highlightedDefence.Highlight (true);
		}
	}
}
