// Stand-in for the sprite UI toolkit plug-in: a scroll list of item objects parented under it, and screen placement.
using System.Collections.Generic;
using UnityEngine;

// Items are kept in order; the scroll position runs from 0 (first item) to 1 (last item).
[StandIn]
public class UIScrollList : MonoBehaviour {
	public GameObject[] sceneItems = new GameObject[0];
	readonly List<IUIListObject> items = new List<IUIListObject>();
	float scrollPosition;

	public int Count { get { return items.Count; } }

	public float ScrollPosition { get { return scrollPosition; } }

	// Items placed in the scene join the list when it starts.
	void Start() {
		foreach (GameObject go in sceneItems) {
			if (go != null) AddItem(go);
		}
	}

	public void AddItem(GameObject itemGO) { InsertItem(itemGO, items.Count); }

	public void InsertItem(GameObject itemGO, int index) {
		UIListItemContainer item = itemGO.GetComponent<UIListItemContainer>();
		if (item == null) item = itemGO.AddComponent<UIListItemContainer>();
		// The list places its items inside itself (no layout is drawn here: each at the list's origin).
		itemGO.transform.parent = transform;
		itemGO.transform.localPosition = Vector3.zero;
		items.Insert(Mathf.Clamp(index, 0, items.Count), item);
	}

	public IUIListObject GetItem(int index) {
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	public void RemoveItem(int index, bool destroy) {
		if (index < 0 || index >= items.Count) return;
		IUIListObject item = items[index];
		items.RemoveAt(index);
		if (destroy && item.transform != null) Destroy(item.transform.gameObject);
	}

	public void ClearList(bool destroy) {
		while (items.Count > 0) RemoveItem(items.Count - 1, destroy);
		scrollPosition = 0f;
	}

	public void ScrollListTo(float pos) { scrollPosition = Mathf.Clamp01(pos); }

	public void ScrollToItem(int index, float scrollTime) {
		ScrollListTo(items.Count > 1 ? (float)index / (items.Count - 1) : 0f);
	}
}

[StandIn]
public class UIListItemContainer : MonoBehaviour, IUIListObject {
}

[StandIn]
public class EZScreenPlacement : MonoBehaviour {
}
