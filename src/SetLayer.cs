/*
 * Moves this object, and optionally the children cached in Awake, onto the named layer. It does
 * this once in Start and again one second later.
 */
using UnityEngine;

public class SetLayer : MonoBehaviour {
    public string layerName = "LeaderboardItem";
    public bool includeChild = true;

    private Transform[] children;
	// Use this for initialization
	void Awake () {
        children = GetComponentsInChildren<Transform>();
	}
    void Start() {
        SetLayerLater();
        Invoke("SetLayerLater", 1f);
    }

    void SetLayerLater()
    {
        int newLayer = LayerMask.NameToLayer(layerName);
        gameObject.layer = newLayer;
        if (includeChild && children != null)
        {
            foreach (Transform t in children)
            {
                // Cached children destroyed since Awake compare equal to null and are skipped.
                if (t != null)
                {
                    t.gameObject.layer = newLayer;
                }
            }
        }
    }
}
