// Stands in for the fog-of-war plug-in's system: keeps the enabled revealers and answers what they can see.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public class FOWSystem : MonoBehaviour {
	public static FOWSystem instance;
	// The spelling is the scripts' own.
	public int worldWitdh = 256;
	public int worldHeight = 256;

	static readonly List<FOWRevealer> revealers = new List<FOWRevealer>();

	void Awake() { instance = this; }

	void OnDestroy() {
		if (instance == this) instance = null;
	}

	internal static void Add(FOWRevealer r) {
		if (!revealers.Contains(r)) revealers.Add(r);
	}

	internal static void Remove(FOWRevealer r) { revealers.Remove(r); }

	// With no fog system every point is visible; otherwise a point is visible within a revealer's
	// outer range (the larger of range.x and range.y), measured in the x-y plane.
	public static bool IsVisible(Vector3 pos) {
		if (instance == null) return true;
		foreach (FOWRevealer r in revealers) {
			if (r == null) continue;
			float reach = Mathf.Max(r.range.x, r.range.y);
			Vector3 p = r.transform.position;
			float dx = pos.x - p.x, dy = pos.y - p.y;
			if (dx * dx + dy * dy <= reach * reach) return true;
		}
		return false;
	}
}
