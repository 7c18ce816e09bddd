// Stands in for the fog-of-war plug-in's revealer: clears the fog around its object while enabled.
using UnityEngine;

[StandIn]
public class FOWRevealer : MonoBehaviour {
	// Inner and outer radius of the cleared area.
	public Vector2 range;

	void OnEnable() { FOWSystem.Add(this); }

	void OnDisable() { FOWSystem.Remove(this); }

	void OnDestroy() { FOWSystem.Remove(this); }
}
