// Stands in for the fog-of-war plug-in's renderer switch: reports when its object enters or leaves the revealed area.
using System;
using UnityEngine;

[StandIn]
public class FOWRenderers : MonoBehaviour {
	[field: NonSerialized]
	public event Action<bool> RendererUpdate;

	[NonSerialized] bool visible = true;

	public bool isVisible { get { return visible; } }

	public void SetVisible(bool visible) {
		this.visible = visible;
		Action<bool> handler = RendererUpdate;
		if (handler != null) handler(visible);
	}

	void Update() {
		bool now = FOWSystem.IsVisible(transform.position);
		if (now != visible) SetVisible(now);
	}
}
