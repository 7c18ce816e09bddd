using UnityEngine;

/// <summary>
/// Layer numbers used in code, looked up by the layer names set up in the project. A layer the
/// project does not define falls back to Default (0), so objects stay on a valid layer.
/// </summary>
public class LayerManager
{
	// Interface: health bars, level icons and the menu's unit cards.
	public static int GUI_Layer = GetLayer("GUI");

	// The two sides' units, hit by the selection ray (A is the player's side).
	public static int A_Layer = GetLayer("A");
	public static int B_Layer = GetLayer("B");

	// The ground things lie on: mines, speed areas.
	public static int Ground_Layer = GetLayer("Ground");

	// Colliders that only serve to detect obstacles ahead.
	public static int Collider_Layer = GetLayer("Collider");

	static int GetLayer(string _layerName)
	{
		int layer = LayerMask.NameToLayer(_layerName);
		if (layer < 0)
		{
			layer = 0;
		}
		return layer;
	}
}
