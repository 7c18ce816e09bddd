using UnityEngine;

public class InGameUpgradeButton : MonoBehaviour {
	#region UI Components
	public UIButton upgradeBtn;
	#endregion

	void OnLevelUp() {
	}

	// Use this for initialization
	void Start () {
	}
}
