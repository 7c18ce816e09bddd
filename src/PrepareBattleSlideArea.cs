/*
 * Builds the scrollable pick list for battle preparation. Refresh reads the soldier, armor and
 * support tallies from PrepareBatttleManager and discards the previous build through ClearOld. It
 * then creates one PrepareItem icon per available unit and lays the icons out five to a row,
 * grouped by category, with a label above the first row of each group. Rows are plain GameObjects
 * turned into list containers, and they reach the scroll list only after their icons and striped
 * backgrounds are parented to them. Each Refresh rebuilds everything, so the arrays and dictionary
 * hold only the latest build.
 */
using UnityEngine;

using System.Collections.Generic;

public class PrepareBattleSlideArea : MonoBehaviour
{
	/// <summary>
	/// Number of icons per row; it is also the divisor for the row counts and the column index in
	/// every layout loop.
	/// </summary>
	private const int cntPerRow = 5;
	
	public UIScrollList scrollList;
	
	public GameObject sourceIcon;
	
	public GameObject text_soldier;
	public GameObject text_armors;
	public GameObject text_support;
	
	public GameObject bgSpr;
	
	
	/// <summary>
	/// Every row made by the last Refresh; each row is also the parent of its icons, label and
	/// background, so destroying a row takes those with it.
	/// </summary>
	private GameObject[] rows;
	
	private GameObject[] soldierIcons;
	private GameObject[] armorIcons;
	private GameObject[] supportIcons;
	
	/// <summary>
	/// Maps each unit code to the PrepareItem shown for it; Add throws if the same code is placed
	/// twice in one build.
	/// </summary>
	private Dictionary<string, PrepareItem> itemsDic;
	
	private void ClearOld()
	{
		if (itemsDic != null) {
			itemsDic.Clear();
		}
		else {
			itemsDic = new Dictionary<string, PrepareItem>();
		}
		
		// Empties the scroll list before the rows it references are destroyed below.
		scrollList.ClearList(false);
		
		if (rows != null) {
			for (int i = 0; i < rows.Length; i++) { 
				Destroy(rows[i]);
			}
		}
		
		if (supportIcons != null) {
			for (int i = 0; i < supportIcons.Length; i++) { 
				Destroy(supportIcons[i]);
			}
		}
		
		if (armorIcons != null) {
			for (int i = 0; i < armorIcons.Length; i++) { 
				Destroy(armorIcons[i]);
			}
		}
		
		if (soldierIcons != null) {
			for (int i = 0; i < soldierIcons.Length; i++) { 
				Destroy(soldierIcons[i]);
			}
		}
	}
	
	
	public void Refresh()
	{
		int soldierCnt = PrepareBatttleManager.Instance.SoldierCnt;
		int armorCnt = PrepareBatttleManager.Instance.ArmorCnt;
		int suppportCnt = PrepareBatttleManager.Instance.SupportCnt;
		
		this.ClearOld();
		
		// Ceiling of the count over five, plus one spare row per category: 7 soldiers give
		// (7+4)/5.0 = 2.2, truncated to 2, plus 1 = 3, and 0 soldiers still reserve 1 row.
		int soliderRow = (int)((soldierCnt + cntPerRow - 1) / (float)cntPerRow) + 1;
		int armorRow = (int)((armorCnt + cntPerRow - 1) / (float)cntPerRow) + 1;
		int supportRow = (int)((suppportCnt + cntPerRow - 1) / (float)cntPerRow) + 1;
		
		int rowNum = soliderRow + armorRow + supportRow; 
		
		// Every row is created up front, and rows the layout below never fills are still added to
		// the scroll list at the end.
		rows = new GameObject[rowNum];
		for (int i = 0; i < rowNum; i++) { 
			rows[i] = new GameObject();
			rows[i].name = ("row" + i);
			rows[i].AddComponent<UIListItemContainer>();
			
			rows[i].layer = LayerManager.GUI_Layer;
		}
		
		int curRowIdx = 0;
		
		// The templates stay in the scene as sources for Instantiate, so they are parked far off
		// to the side rather than shown.
		sourceIcon.transform.position = new Vector3(100000f, 0f, 0f);
		text_soldier.transform.position = new Vector3(100000f, 0f, 0f);
		text_armors.transform.position = new Vector3(100000f, 0f, 0f);
		text_support.transform.position = new Vector3(100000f, 0f, 0f);
		
		// Columns sit at x = -300, -160, -20, 120 and 260 for column indices 0 to 4.
		int gap = 140;
		int leftMost = -300;
		
		
		
		#region Soldiers
		
		int curIndex = 0;
		
		// The label is parented to the row that receives this group's first icon, at y 69, so it
		// sits above the icons at y 12.
		if (soldierCnt > 0) {
			GameObject text = (GameObject)Instantiate(text_soldier);
			text.transform.parent = rows[curRowIdx].transform;
			text.transform.localPosition = new Vector3(leftMost - 50, 69, 0);
		}
		
		// Sized from SoldierCnt, which ReadPROFILESData tallies with the same SOLDIERS category
		// test used to filter below.
		soldierIcons = new GameObject[soldierCnt];
		curIndex = 0;
		foreach (KeyValuePair<string, int> kv in PrepareBatttleManager.Instance.ExsitNormal) { 
			if (GameEtceteraData.GetUnitCategory(kv.Key) != ArmyCategory.SOLDIERS) {
				continue;
			}
			
			soldierIcons[curIndex] = (GameObject)Instantiate(sourceIcon);
			soldierIcons[curIndex].layer = LayerManager.GUI_Layer;
			
			PrepareItem pi = soldierIcons[curIndex].GetComponent<PrepareItem>();
			pi.Init(kv.Key);
			
			itemsDic.Add(kv.Key, pi);
			
			curIndex++;
		}
		
		for (int i = 0; i < soldierIcons.Length; i++) { 
			// Every fifth icon after the first closes the current row: that row gets its
			// background and curRowIdx moves on. The argument is read before the post-increment,
			// so the background lands on the row just filled.
			if (i != 0 && i % cntPerRow == 0) {
				this.AddBackground(rows[curRowIdx], curRowIdx++);
			}
			
			soldierIcons[i].transform.parent = rows[curRowIdx].transform;
			// z -1 keeps the icon in front of the row background at z 0.
			soldierIcons[i].transform.localPosition = new Vector3(leftMost + i % cntPerRow * gap, 12, -1);
			
			// The last icon also closes its row, so the next group starts on a fresh row; with 7
			// soldiers, rows 0 and 1 are closed and the armor label goes on row 2.
			if (i == (soldierIcons.Length - 1)) {
				this.AddBackground(rows[curRowIdx], curRowIdx++);
			}
		}
		
		#endregion
		
		
		
		#region Armors
		
		if (armorCnt > 0) {
			GameObject text = (GameObject)Instantiate(text_armors);
			text.transform.parent = rows[curRowIdx].transform;
			text.transform.localPosition = new Vector3(leftMost - 50, 69, 0);
		}
		
		armorIcons = new GameObject[armorCnt];
		curIndex = 0;
		foreach (KeyValuePair<string, int> kv in PrepareBatttleManager.Instance.ExsitNormal) { 
			if (GameEtceteraData.GetUnitCategory(kv.Key) != ArmyCategory.ARMOR) {
				continue;
			}
			
			armorIcons[curIndex] = (GameObject)Instantiate(sourceIcon);
			armorIcons[curIndex].layer = LayerManager.GUI_Layer;
			
			PrepareItem pi = armorIcons[curIndex].GetComponent<PrepareItem>();
			pi.Init(kv.Key);
			
			itemsDic.Add(kv.Key, pi);
			
			curIndex++;
		}
		
		for (int i = 0; i < armorIcons.Length; i++) { 
			if (i != 0 && i % cntPerRow == 0) {
				this.AddBackground(rows[curRowIdx], curRowIdx++);
			}
			
			armorIcons[i].transform.parent = rows[curRowIdx].transform;
			armorIcons[i].transform.localPosition = new Vector3(leftMost + i % cntPerRow * gap, 12, -1);
			
			if (i == (armorIcons.Length - 1)) {
				this.AddBackground(rows[curRowIdx], curRowIdx++);
			}
		}
		
		#endregion
		
		
		
		#region Support
		
		if (suppportCnt > 0) {
			GameObject text = (GameObject)Instantiate(text_support);
			text.transform.parent = rows[curRowIdx].transform;
			text.transform.localPosition = new Vector3(leftMost - 50, 69, 0);
		}
		
		supportIcons = new GameObject[suppportCnt];
		curIndex = 0;
		// Support icons come from ExsitSupport with no category filter, and their array is sized
		// from SupportCnt.
		foreach (KeyValuePair<string, int> kv in PrepareBatttleManager.Instance.ExsitSupport) {
			
			supportIcons[curIndex] = (GameObject)Instantiate(sourceIcon);
			supportIcons[curIndex].layer = LayerManager.GUI_Layer;
			
			PrepareItem pi = supportIcons[curIndex].GetComponent<PrepareItem>();
			pi.Init(kv.Key);
			
			itemsDic.Add(kv.Key, pi);
			
			curIndex++;
		}
		
		// Unlike the two groups above, the last support row is not closed inside this loop; the
		// background call after the loop gives the current row its backdrop without advancing
		// curRowIdx.
		for (int i = 0; i < supportIcons.Length; i++) { 
			if (i != 0 && i % cntPerRow == 0) {
				this.AddBackground(rows[curRowIdx], curRowIdx++);
			}
			
			supportIcons[i].transform.parent = rows[curRowIdx].transform;
			supportIcons[i].transform.localPosition = new Vector3(leftMost + i % cntPerRow * gap, 12, -1);
		}
		
		#endregion
		
		this.AddBackground(rows[curRowIdx], curRowIdx);
		
		// Rows are handed to the scroll list in index order, including any reserved rows that were
		// never filled.
		for (int i = 0; i < rows.Length; i++) { 
			scrollList.AddItem(rows[i]);
		}
	}
	
	/// <summary>
	/// Gives a row its backdrop, centred at y 12 like the icons; even indices play animation 0 and
	/// odd ones animation 1, so consecutive rows alternate.
	/// </summary>
	private void AddBackground(GameObject _row, int index)
	{
		GameObject row = (GameObject)Instantiate(bgSpr);
		row.transform.parent = _row.transform;
		row.transform.localPosition = new Vector3(0, 12, 0);
		
		PackedSprite ps = row.GetComponent<PackedSprite>();
		if (index % 2 == 0) {
			ps.PlayAnim(0);
		}
		else {
			ps.PlayAnim(1);
		}
	}
	
}
