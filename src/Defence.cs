using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Defensive position (trench, sandbags) on one side of the battlefield. Ground units of that side
/// standing inside its rectangle are in defence: they take less damage and avoid more shots. A
/// static record keeps which position each unit is in, so overlapping positions never enter or
/// leave a unit twice.
/// </summary>
public class Defence : MonoBehaviour {

	private const float CHECK_INTERVAL = 0.2f;

	private static Dictionary<BasicUnit, Defence> unitsInDefence = new Dictionary<BasicUnit, Defence>();

	/// <summary>
	/// The side whose units may use this position.
	/// </summary>
	public BattleSite site = BattleSite.Left;

	/// <summary>
	/// Width and height of the area, centred on the object.
	/// </summary>
	public Vector2 size = new Vector2(120, 80);

	/// <summary>
	/// Shown while the position is highlighted.
	/// </summary>
	public GameObject highlight;

	private List<BasicUnit> leaveList = new List<BasicUnit>();

	public static void ClearRecord ()
	{
		unitsInDefence.Clear ();
	}

	void Awake ()
	{
		Highlight (false);
		UnitManager2D.UnitDestroyEvent += OnUnitDestroy;
	}

	void Start ()
	{
		InvokeRepeating ("CheckUnits", CHECK_INTERVAL, CHECK_INTERVAL);
	}

	void OnDestroy ()
	{
		UnitManager2D.UnitDestroyEvent -= OnUnitDestroy;
		leaveList.Clear ();
	}

	public bool Contains (Vector3 _point)
	{
		Vector3 center = transform.position;
		return Mathf.Abs (_point.x - center.x) <= size.x * 0.5f && Mathf.Abs (_point.y - center.y) <= size.y * 0.5f;
	}

	/// <summary>
	/// The point pulled inside the area, a tenth of the size away from its edges; z is kept.
	/// </summary>
	public Vector3 GetSuitablePoint (Vector3 point)
	{
		Vector3 center = transform.position;
		float halfW = size.x * 0.4f;
		float halfH = size.y * 0.4f;
		point.x = Mathf.Clamp (point.x, center.x - halfW, center.x + halfW);
		point.y = Mathf.Clamp (point.y, center.y - halfH, center.y + halfH);
		return point;
	}

	public void Highlight (bool _isHighlight)
	{
		if (highlight != null) {
			highlight.SetActive (_isHighlight);
		}
	}

	/// <summary>
	/// Units of the local side are in pool A, the other side's in pool B.
	/// </summary>
	private Dictionary<string, BasicUnit> GetSideUnits ()
	{
		if (BattleManager.Inst.LocalBattleSite == site) {
			return UnitManager2D.Instance.ObjectPoolA;
		}
		return UnitManager2D.Instance.ObjectPoolB;
	}

	void CheckUnits ()
	{
		foreach (BasicUnit unit in GetSideUnits ().Values) {
			if (unit == null) {
				continue;
			}
			// Aircraft fly over and fortifications never move into a position.
			if (!(unit is MovableUnit) || unit.Category == ArmyCategory.AIRFORCE) {
				continue;
			}

			if (Contains (unit.transform.position)) {
				if (!unitsInDefence.ContainsKey (unit)) {
					unitsInDefence.Add (unit, this);
					unit.EnterDefence ();
				}
			} else {
				Defence defence;
				if (unitsInDefence.TryGetValue (unit, out defence) && defence == this) {
					leaveList.Add (unit);
				}
			}
		}

		foreach (BasicUnit unit in leaveList) {
			unitsInDefence.Remove (unit);
			unit.ExitDefence ();
		}
		leaveList.Clear ();
	}

	/// <summary>
	/// A destroyed unit is dropped from the record so the static table holds no dead units.
	/// </summary>
	void OnUnitDestroy (BasicUnit _unit)
	{
		Defence defence;
		if (unitsInDefence.TryGetValue (_unit, out defence) && defence == this) {
			unitsInDefence.Remove (_unit);
		}
	}
}
