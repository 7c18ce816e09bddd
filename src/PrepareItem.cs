/*
 * Backs one icon in the preparation list. It shows the localized name and icon frame for its unit
 * code and switches its background according to whether any of that unit remain free. On tap it
 * toggles the unit between picked and free through PrepareBatttleManager.
 */
using UnityEngine;


public class PrepareItem : MonoBehaviour
{
	public string unitCode;
	
	public SpriteText text_name;
	
	public PackedSprite bgSpr;
	
	public PackedSprite ps_Icon;
	
	private void Awake()
	{
		// The listener stays subscribed until OnDestroy, so every equip or cancel refreshes all
		// live icons.
		Messenger.AddListener("PrepareRefreshExsitUnitCnt", this.RefreshNum);
	}
	
	public void Init(string _unitCode)
	{
		unitCode = _unitCode;
		
		string name = LanguageManager.Inst.GetText(unitCode);
		text_name.Text = name;
		
		this.gameObject.name = unitCode;
		
		if (ps_Icon != null) {
			int idx = GUIDataManager.Inst.GetUnitIconFrameIndex(unitCode);
			ps_Icon.PlayAnim(0, idx);
		}
		
		this.RefreshNum();
	}
	
	private void OnEnable()
	{
		this.RefreshNum();
	}
	
	private void OnDestroy()
	{
		Messenger.RemoveListener("PrepareRefreshExsitUnitCnt", this.RefreshNum);
	}
	
	private void RefreshNum()
	{
		int restNum = PrepareBatttleManager.Instance.GetRestUnitCnt(unitCode);
		// Capped at maxExpandUnitNum; only whether the result is above zero affects the display,
		// with animation 1 when some are free and animation 0 when none are.
		restNum = Mathf.Min(restNum, EtceteraValue.maxExpandUnitNum);
		
		if (restNum > 0) {
			bgSpr.PlayAnim(1);
		}
		else {
			bgSpr.PlayAnim(0);
		}
	}
	
	
	public void OnTap()
	{
		// A unit that is already picked is taken back on tap, even if more copies are still free.
		if (PrepareBatttleManager.Instance.IsEquiped(unitCode)) { 
			PrepareBatttleManager.Instance.CancelEquip(unitCode);
		}
		else {
			int restNum = PrepareBatttleManager.Instance.GetRestUnitCnt(unitCode);
			if (restNum < 1) {
				Debug.LogWarning("Can not Equip any more!");
				return;
			}
			
			PrepareBatttleManager.Instance.Equip(unitCode);
		}
	}
}
