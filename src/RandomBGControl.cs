/*
 * During global state 2, applies the sky and ground materials matching BattleManager's random map
 * index. Six seconds after Start it nulls both material arrays and asks Unity to unload unused
 * assets.
 */
using UnityEngine;

public class RandomBGControl : MonoBehaviour {
	
	const bool random = true;

	public SimpleSprite sky;
	public SimpleSprite ground;
	public Material [] skyMat;
	public Material [] groundMat;
	
	// Use this for initialization
	void Start ()
	{
		if (GlobalStateKeeper.Instance.IsInState(2))
		{
			int index = BattleManager.Inst.RandomMap;
			int len = Mathf.Min(skyMat.Length, groundMat.Length);
			// The index must fit the shorter of the two arrays; otherwise the sprites keep their
			// current materials.
			if (len > 0 && index < len)
			{
				sky.SetMaterial(skyMat[index]);
				ground.SetMaterial(groundMat[index]);
			}
		}
		// Runs regardless of state, so the arrays are always cleared after six seconds.
		this.Invoke("UnloadResources", 6);
	}

	void UnloadResources()
	{
		for (int i=0; i<skyMat.Length; i++)
		{
			// Dropping these references lets Resources.UnloadUnusedAssets free the materials no
			// sprite still uses.
			skyMat[i] = null;
			groundMat[i] = null;
		}
		Resources.UnloadUnusedAssets();
	}
}
