/*
 * Holds the battle-preparation state for the player's country: how many of each unit code are
 * still free, and which codes are picked, split into a normal list and a support list.
 * ReadPROFILESData rebuilds the free counts from the player's unit capacities and zeroes the
 * selection. Equip, TryEquip and both CancelEquip overloads move one unit at a time between free
 * and picked, keep each picked list sorted by BasicAttrManager unit index and broadcast Messenger
 * events. All of them except TryEquip also save the selection under a per-country key, which is
 * loaded into LastEquipRecord for the UI to replay.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;


public class PrepareBatttleManager
{
	/// <summary>
	/// The two per-list caps size the arrays; CanEquip enforces the shared total cap, which keeps
	/// both arrays from overflowing.
	/// </summary>
	public const int MAX_ARMOR = 9;
	public const int MAX_SUPPORT = 9;
	public const int MAX_EQUIP_TOTAL = 9;
	
	private static PrepareBatttleManager _inst;
	
	/// <summary>
	/// Maps each unit code to the number still free; ReadPROFILESData puts support codes here as
	/// well as in exsitSupport.
	/// </summary>
	private Dictionary<string, int> exsitNormal;
	
	public Dictionary<string, int> ExsitNormal
	{
		get{
			return exsitNormal;
		}
	}
	
	
	private Dictionary<string, int> exsitSupport;
	
	public Dictionary<string, int> ExsitSupport
	{
		get{
			return exsitSupport;
		}
	}
	
	
	/// <summary>
	/// Only the first equipNormalCnt slots are meaningful; slots past the count keep stale codes
	/// after a cancel or a reload.
	/// </summary>
	private string[] equipNormalArr;
	
	public string[] EquipNormalArr {
		get {
			return equipNormalArr;
		}
	}
	
	
	/// <summary>
	/// Exposed as EquipArmorCnt, but it counts every non-support unit picked.
	/// </summary>
	private int equipNormalCnt;
	
	public int EquipArmorCnt {
		get{
			return equipNormalCnt;
		}
	}
	
	
	private string[] equipSupportArr;
	
	public string[] EquipSupportArr {
		get {
			return equipSupportArr;
		}
	}
	
	private int equipSupportCnt;
	
	public int EquipSupportCnt {
		get{
			return equipSupportCnt;
		}
	}
	
	
	/// <summary>
	/// Codes from the last saved selection in saved order, normal units then support units,
	/// possibly ending with an empty string.
	/// </summary>
	private List<string> lastEquipRecord;
	
	public List<string> LastEquipRecord {
		get {
			return lastEquipRecord;
		}
	}
	
	
	/// <summary>
	/// Picks are also addressed by one combined index: in GetEquipedUnitList and the CancelEquip
	/// events, support slot k is reported as equipNormalCnt + k.
	/// </summary>
	public int TotalEquipedNum{
		get{
			return equipNormalCnt + equipSupportCnt;
		}
	}
	
	
	private int soldierCnt;
	
	public int SoldierCnt {
		get { 
			return soldierCnt; 
		}
	}
	
	private int armorCnt;
	
	public int ArmorCnt {
		get{
			return armorCnt;
		}
	}
	
	/// <summary>
	/// Tally of AIRFORCE-category codes, exposed as SupportCnt.
	/// </summary>
	private int airforceCnt;
	
	public int SupportCnt {
		get {
			return airforceCnt;
		}
	}
	
	
	#region constructor
	
	private PrepareBatttleManager()
	{
		exsitNormal = new Dictionary<string, int>();
		exsitSupport = new Dictionary<string, int>();
		
		equipNormalArr = new string[MAX_ARMOR];
		equipSupportArr = new string[MAX_SUPPORT];
		
		lastEquipRecord = new List<string>();
		
		// Loads the saved selection on first access, before any ReadPROFILESData call.
		ReadLastEquipRecord(GlobalStateKeeper.Instance.PlayerCountry);
		
		soldierCnt = armorCnt = airforceCnt = 0;
	}
	
	#endregion
	
	
	#region singleton
	
	public static PrepareBatttleManager Instance {
		
		get {
			
			// Created lazily on first access; the same instance is returned afterwards.
			if (_inst != null) {
				return _inst;
			}
			
			_inst = new PrepareBatttleManager();
			
			return _inst;
		}
		
	}
	
	#endregion
	
	
	public void Awake()
	{
	}
	
	
	/// <summary>
	/// Resets the free counts to each owned code's full capacity and drops the current selection by
	/// zeroing both pick counts. Codes with zero capacity get no entry, so GetRestUnitCnt returns 0
	/// for them.
	/// </summary>
	public void ReadPROFILESData()
	{
		exsitNormal.Clear();
		exsitSupport.Clear();
		
		soldierCnt = armorCnt = airforceCnt = 0;
		
		Country country = GlobalStateKeeper.Instance.PlayerCountry;
		ReadLastEquipRecord(country);
		
		if (Player.Instance != null) {
			List<string> codeList = BasicAttrManager.instance.GetCodeList(country);
			foreach (string code in codeList) {
				int num = Player.GetUnitCapacity(code);
				if (num > 0) {
					switch (GameEtceteraData.GetUnitCategory(code)) {
					case ArmyCategory.SOLDIERS:
						++soldierCnt;
						break;

					case ArmyCategory.ARMOR:
						++armorCnt;
						break;

					case ArmyCategory.AIRFORCE:
						++airforceCnt;
						break;
					}
					
					// A support code is stored in both dictionaries, because exsitNormal receives
					// every owned code.
					if (DataUtil.IsSupport(code)) {
						exsitSupport[code] = num;
					}
					exsitNormal[code] = num;
				}
			}
		} else {
			// for debug
			exsitNormal["AE1"] = 1;
			exsitNormal["AE2"] = 1;
			soldierCnt = 2;
		}
		
		equipNormalCnt = 0;
		equipSupportCnt = 0;
		
		// Listeners rebuild from the new counts; the selection is empty at this point.
		Messenger.Broadcast("ReadPROFILESData");
	}
	
	/// <summary>
	/// Recomputes the free counts as capacity minus what is currently picked, keeping the selection
	/// intact: capacity 3 with 1 equipped leaves 2 free. Unlike ReadPROFILESData, it writes support
	/// codes only to exsitSupport and does not remove codes already present.
	/// </summary>
	private void RefreshData()
	{
		Debug.LogWarning("PrepareBatttleManager is RefreshData now");
		
		Country country = GlobalStateKeeper.Instance.PlayerCountry;
		
		soldierCnt = armorCnt = airforceCnt = 0;
		
		if (Player.Instance != null) {
			List<string> codeList = BasicAttrManager.instance.GetCodeList(country);
			foreach (string code in codeList) {
				int num = Player.GetUnitCapacity(code);
				if (num > 0) {
					
					switch (GameEtceteraData.GetUnitCategory(code)) {
					case ArmyCategory.SOLDIERS:
						++soldierCnt;
						break;

					case ArmyCategory.ARMOR:
						++armorCnt;
						break;

					case ArmyCategory.AIRFORCE:
						++airforceCnt;
						break;
					}
					
					int equiped_cnt = GetEquipedUnitCnt(code);
					if (DataUtil.IsSupport(code)) {
						exsitSupport[code] = (num - equiped_cnt);
					} else {
						exsitNormal[code] = (num - equiped_cnt);
					}
				}
			}
		}
		
		Messenger.Broadcast("PrepareRefreshExsitUnitCnt");
	}
	
	/// <summary>
	/// Normal picks come first, then support picks, so list positions match the combined index used
	/// by CancelEquip(code, index).
	/// </summary>
	public List<string> GetEquipedUnitList()
	{
		List<string> retList = new List<string>();
		
		for (int i = 0; i < equipNormalCnt; i++) {
			retList.Add(equipNormalArr[i]);
		}
		for (int i = 0; i < equipSupportCnt; i++) {
			retList.Add(equipSupportArr[i]);
		}
		
		return retList;
	}
	
	/// <summary>
	/// A code that is not present yields 0, the default that TryGetValue leaves.
	/// </summary>
	public int GetRestUnitCnt(string _unitCode)
	{
		int ret = 0;
		
		if (DataUtil.IsSupport(_unitCode)) {
			exsitSupport.TryGetValue(_unitCode, out ret);
		}
		else {
			exsitNormal.TryGetValue(_unitCode, out ret);
		}
		
		return ret;
	}
	
	public int GetEquipedUnitCnt(string _unitCode)
	{
		int ret = 0;
		
		if (DataUtil.IsSupport(_unitCode)) {
			for (int i = 0; i < equipSupportCnt; i++) { 
				if (equipSupportArr[i] == _unitCode) { 
					ret++;
				}
			}
		}
		else {
			for (int i = 0; i < equipNormalCnt; i++) { 
				if (equipNormalArr[i] == _unitCode) { 
					ret++;
				}
			}
		}
		
		return ret;
	}
	
	
	
	/// <summary>
	/// The record is saved only on success, so a refused equip leaves the stored selection
	/// unchanged.
	/// </summary>
	public bool Equip(string _unitCode)
	{
		bool result = _DoEquip(_unitCode);
		
		if (result) {
			WriteEquipRecord(GlobalStateKeeper.Instance.PlayerCountry);
		}
		
		return result;
	}
	
	/// <summary>
	/// Works like Equip but without saving, so a saved selection can be replayed without being
	/// rewritten.
	/// </summary>
	public bool TryEquip(string _unitCode)
	{
		return _DoEquip(_unitCode);
	}
	
	private bool CanEquip()
	{
		int total = equipSupportCnt + equipNormalCnt;
		return (total < MAX_EQUIP_TOTAL);
	}
	
	/// <summary>
	/// Refuses when nine units are picked in total, when the code has no entry, or when none remain
	/// free. Otherwise the insert position is the first picked entry with a greater unit index, so
	/// equal indices go after existing ones. With picked indices 2, 5, 7 and a new unit of index 5,
	/// the scan passes 2 and 5 and stops at 7, giving position 2. Entries from there shift right by
	/// one, and because CanEquip kept the total below nine, the slot at the old count is still
	/// inside the array.
	/// </summary>
	private bool _DoEquip(string _unitCode)
	{
		bool success = false;
		
		if (DataUtil.IsSupport(_unitCode)) {
			
			if (
				(!CanEquip()) || 
				(!exsitSupport.ContainsKey(_unitCode)) ||
				(exsitSupport[_unitCode] < 1)
			) {
				success = false;
			}
			else {
				// 得到新单位的index
				int curUnitIndex = BasicAttrManager.instance.GetUnitIndex(_unitCode);
				
				// 找出该单位index所对应的装备位置
				int insertPos = 0;
				for (int i = 0; i < equipSupportCnt; i++) { 
					string cur = equipSupportArr[i]; 
					int temp = BasicAttrManager.instance.GetUnitIndex(cur);
					if (temp > curUnitIndex) {
						insertPos = i;
						break;
					}
					insertPos++;
				}
				
				// 向后搬移
				for (int i = equipSupportCnt; i > insertPos; i--) { 
					equipSupportArr[i] = equipSupportArr[i - 1];
				}
				
				// insert
				equipSupportArr[insertPos] = _unitCode;
				equipSupportCnt ++;
				
				// The free count drops by one per pick; CancelEquip adds it back.
				exsitSupport[_unitCode] = exsitSupport[_unitCode] - 1;
				
				Messenger<string>.Broadcast("PrepareEquipedUnit", _unitCode);
				Messenger.Broadcast("PrepareRefreshExsitUnitCnt");
				
				success = true;
			}
		}
		else {
			
			if (
				(!CanEquip()) || 
				(!exsitNormal.ContainsKey(_unitCode)) ||
				(exsitNormal[_unitCode] < 1)
			) {
				success = false;
			}
			else {
				// 得到新单位的index
				int curUnitIndex = BasicAttrManager.instance.GetUnitIndex(_unitCode);
				
				// 找出该单位index所对应的装备位置
				int insertPos = 0;
				for (int i = 0; i < equipNormalCnt; i++) { 
					string cur = equipNormalArr[i]; 
					int temp = BasicAttrManager.instance.GetUnitIndex(cur);
					if (temp > curUnitIndex) {
						insertPos = i;
						break;
					}
					insertPos++;
				}
				
				// 向后搬移
				for (int i = equipNormalCnt; i > insertPos; i--) { 
					equipNormalArr[i] = equipNormalArr[i - 1];
				}
				
				// insert
				equipNormalArr[insertPos] = _unitCode;
				equipNormalCnt ++;
				
				exsitNormal[_unitCode] = exsitNormal[_unitCode] - 1;
				
				Messenger<string>.Broadcast("PrepareEquipedUnit", _unitCode);
				Messenger.Broadcast("PrepareRefreshExsitUnitCnt");
				
				success = true;
			}
		}
		
		return success;
	}
	
	
	
	/// <summary>
	/// Removes the first matching pick, shifts the rest left and returns the unit to the free
	/// count. The event reports the combined index: with 3 normal picks and a support unit found at
	/// position 1, listeners receive 4. When the code is not picked, it returns false and nothing
	/// is changed or saved.
	/// </summary>
	public bool CancelEquip(string _unitCode)
	{
		bool success = false;
		
		if (DataUtil.IsSupport(_unitCode)) {
			
			int delIdx = 0;
			for (int i = 0; i < equipSupportCnt; i++) { 
				if (equipSupportArr[i] == _unitCode) { 
					delIdx = i;
					success = true;
					break;
				}
			}
			
			if (success) {
				
				for (int i = delIdx; i < equipSupportCnt - 1; i++) { 
					equipSupportArr[i] = equipSupportArr[i + 1];
				}
				
				exsitSupport[_unitCode] = exsitSupport[_unitCode] + 1;
				equipSupportCnt --;
				
				Messenger.Broadcast("PrepareRefreshExsitUnitCnt");
				Messenger<string, int>.Broadcast("PrepareCancelEquipedUnit", _unitCode, (equipNormalCnt + delIdx));
			}
			
		}
		else {
			
			int delIdx = 0;
			for (int i = 0; i < equipNormalCnt; i++) { 
				if (equipNormalArr[i] == _unitCode) { 
					delIdx = i;
					success = true;
					break;
				}
			}
			
			if (success) {
				
				for (int i = delIdx; i < equipNormalCnt - 1; i++) { 
					equipNormalArr[i] = equipNormalArr[i + 1];
				}
				
				exsitNormal[_unitCode] = exsitNormal[_unitCode] + 1;
				equipNormalCnt --;
				
				Messenger.Broadcast("PrepareRefreshExsitUnitCnt");
				Messenger<string, int>.Broadcast("PrepareCancelEquipedUnit", _unitCode, delIdx);
			}
			
		}
		
		if (success) {
			WriteEquipRecord(GlobalStateKeeper.Instance.PlayerCountry);
		}
		
		return success;
	}
	
	
	/// <summary>
	/// Removes by combined index instead of by search: for support codes the list position is
	/// _index minus equipNormalCnt, and for normal codes it is _index itself. Only an empty list is
	/// refused.
	/// </summary>
	public bool CancelEquip(string _unitCode, int _index)
	{
		bool success = false;
		
		if (DataUtil.IsSupport(_unitCode)) {
			
			if (equipSupportCnt < 1) {
				success = false;
			}
			else {
				int delIdx = _index - equipNormalCnt;
				
				for (int i = delIdx; i < equipSupportCnt - 1; i++) { 
					equipSupportArr[i] = equipSupportArr[i + 1];
				}
				
				exsitSupport[_unitCode] = exsitSupport[_unitCode] + 1;
				equipSupportCnt --;
				
				Messenger.Broadcast("PrepareRefreshExsitUnitCnt");
				
				success = true;
			}
			
		}
		else {
			
			if (equipNormalCnt < 1) {
				success = false;
			}
			else {
				int delIdx = _index;
				
				for (int i = delIdx; i < equipNormalCnt - 1; i++) { 
					equipNormalArr[i] = equipNormalArr[i + 1];
				}
				
				exsitNormal[_unitCode] = exsitNormal[_unitCode] + 1;
				equipNormalCnt --;
				
				Messenger.Broadcast("PrepareRefreshExsitUnitCnt");
				
				success = true;
			}
		}
		
		if (success) {
			// The event carries the caller's index unchanged.
			Messenger<string, int>.Broadcast("PrepareCancelEquipedUnit", _unitCode, _index);
		}
		
		if (success) {
			WriteEquipRecord(GlobalStateKeeper.Instance.PlayerCountry);
		}
		
		return success;
	}
	
	
	/// <summary>
	/// Searches both lists, so it answers for a code whichever list that code belongs to.
	/// </summary>
	public bool IsEquiped(string _unitCode)
	{
		for (int i = 0; i < equipSupportCnt; i++) { 
			if (equipSupportArr[i] == _unitCode) { 
				return true;
			}
		}
		
		for (int i = 0; i < equipNormalCnt; i++) { 
			if (equipNormalArr[i] == _unitCode) { 
				return true;
			}
		}
		
		return false;
	}
	
	
	public void OnUnitUnlocked(string _unitCode)
	{
		this.RefreshData();
	}
	
	
	
	private void ReadLastEquipRecord(Country _country)
	{
		lastEquipRecord.Clear();
		
		// One key per country, built from the enum's name, so each country keeps its own
		// selection.
		string key = "EquipedData_" + _country;
		
		if (PersistentDataHelper.HasKey(key)) {
			string data = PersistentDataHelper.GetValue(key);
			if (data != null) {
				// A trailing comma in the stored value leaves an empty last element; it is kept
				// here and skipped by the caller.
				string[] itemArr = data.Split(',');
				foreach (string item in itemArr) {
					if (item != null) {
						lastEquipRecord.Add(item);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Writes normal picks then support picks, each followed by a comma, so two picks give
	/// "AE1,AE2,". The whole record is rewritten on each call.
	/// </summary>
	private void WriteEquipRecord(Country _country)
	{
		string key = "EquipedData_" + _country;
		
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < equipNormalCnt; i++) { 
			sb.Append(equipNormalArr[i]);
			sb.Append(',');
		}
		for (int i = 0; i < equipSupportCnt; i++) { 
			sb.Append(equipSupportArr[i]);
			sb.Append(',');
		}

		PersistentDataHelper.SetValueAndSave(key, sb.ToString());
	}
	
	
	public void ClearEquipedUnitsRecord(Country _country)
	{
		string key = "EquipedData_" + _country;
		PersistentDataHelper.Remove(key);
	}
	
	/// <summary>
	/// Clears the saved records for USA and DE only.
	/// </summary>
	public void ClearEquipedUnitsRecord()
	{
		this.ClearEquipedUnitsRecord(Country.USA);
		this.ClearEquipedUnitsRecord(Country.DE);
	}
	
}
