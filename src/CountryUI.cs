/*
 * Runs a country-choice panel where the player picks USA or DE and sees what share of players
 * chose that country. Taps select a country and refresh the rate label. The Continue button sends
 * the chosen country to the server with input blocked, and a successful reply imports the user
 * info and loads the main scene. OnBringIn and OnDismiss pair the isActive flag, the mask-tap
 * subscription and the panel queue. A separate chain, CreateUserData, creates user data, posts the
 * player's stats, and then dismisses back to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CountryUI : BasePanel
{
	#region Inspector Members
	
	public UIButton btn_GER;
	public UIButton btn_USA;
	public UIButton btn_continue;
	
	public PackedSprite ps_choosed_USA;
	public PackedSprite ps_choosed_GER;
	
	public PackedSprite ps_continueBtnBG;
	
	public SpriteText text_rate;
	

	
	#endregion
	/// <summary>
	/// The country currently selected on screen, read by RefreshCountryRate and sent by
	/// OnTapContinue.
	/// </summary>
	private Country country;
	/// <summary>
	/// Player counts from the server keyed "totalCnt", "USA" and "DE"; null until the first ratio
	/// reply arrives.
	/// </summary>
	private Dictionary<string, int> countryCntDic;
	private Country switchCountry;
	
	#region Unity Methods
	
	void Awake()
	{
		InitUIPanel();
	}
	
	/// <summary>
	/// Runs one frame after Start, then wires the three buttons to this panel's tap handlers by
	/// method name and preselects a country.
	/// </summary>
	IEnumerator _Init() 
	{
		yield return null;	
		btn_GER.scriptWithMethodToInvoke = this;
		btn_USA.scriptWithMethodToInvoke = this;
		btn_continue.scriptWithMethodToInvoke = this;
		btn_GER.methodToInvoke = "OnTapGER";
		btn_USA.methodToInvoke = "OnTapUSA";
		btn_continue.methodToInvoke = "OnTapContinue";
		(btn_continue as AutoSpriteControlBase).AddInputDelegate(ContinueBtnInputDelegate);
		// Any stored country other than USA or DE falls back to USA, so one of the two check marks
		// is always shown.
		if(Player.Instance.Country != Country.USA && Player.Instance.Country != Country.DE) {
			ChooseCountry(Country.USA);
		} else {
			ChooseCountry(Player.Instance.Country);
		}
	}
	
	private void ChooseCountry(Country _country)
	{
		country = _country;
		if(country == Country.USA) {
			ps_choosed_USA.Hide(false);
			ps_choosed_GER.Hide(true);
		} else if(country == Country.DE) {
			ps_choosed_USA.Hide(true);
			ps_choosed_GER.Hide(false);
		}
		
		RefreshCountryRate();
	}
	
	/// <summary>
	/// Shows the Continue background sprite while the pointer is pressed, and hides it again on
	/// release, release-off or tap.
	/// </summary>
	void ContinueBtnInputDelegate(ref POINTER_INFO ptr)
	{
		switch(ptr.evt) {
		case POINTER_INFO.INPUT_EVENT.PRESS		:
			ps_continueBtnBG.Hide(false);
			break;
		case POINTER_INFO.INPUT_EVENT.RELEASE	:
			ps_continueBtnBG.Hide(true);
			break;
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF	:
			ps_continueBtnBG.Hide(true);
			break;
		case POINTER_INFO.INPUT_EVENT.TAP		:
			ps_continueBtnBG.Hide(true);
			break;	
		}
	}
	
	private void OnTapUSA()
	{
		Debug.Log("OnTapUSA");
		ChooseCountry(Country.USA);
	}
	
	private void OnTapGER()
	{
		Debug.Log("OnTapGER");
		ChooseCountry(Country.DE);
	}
	
	private void OnTapContinue()
	{
		Debug.Log("OnTapContinue");
		SwitchCountry(country);
	}
	
	/// <summary>
	/// Final step of the CreateUserData chain: closes this panel, reinitialises the outer UI,
	/// unblocks input and returns to the main screen with the banner shown.
	/// </summary>
	void OnUploadSuccess()
	{
		OnDismiss();
		OutUIMgr.Instance.OnInit();
		
		UIManager.instance.blockInput = false;
		OutUIMgr.Instance.HideBanner(false);
		OutUIMgr.Instance.GotoMain();
		OutUIMgr.Instance.InitWinPointsUI();
		
	}
	
	void Start() 
	{
		StartCoroutine(_Init());
		
	}
	
	public void OnBringIn(Vector3 _targetPoint)
	{
		// The isActive guard keeps the mask-tap handler from being subscribed twice; OnDismiss
		// clears the flag and unsubscribes.
		if(isActive) return;
		isActive = true;
		// Places the mask 21 units forward of the panel's position.
		GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21f);
		MaskUI.OnMaskTap += OnDismiss;
		
		this.gameObject.SetActive(true);
		this.transform.position = _targetPoint;
		OutUIMgr.Instance.HideBanner(true);
		if(Player.Instance.Country != Country.USA && Player.Instance.Country != Country.DE) {
			ChooseCountry(Country.USA);
		} else {
			ChooseCountry(Player.Instance.Country);
		}
		// Requests the country ratio each time the panel opens; until the reply arrives, the label
		// uses the previous counts or the 50% default.
		GameController.WWW.SyncData("profile:getCountryRatio", null, OnCountryRatioSuccess, OnCountryRatioFailed, null, false);
		
		OutUIMgr.Instance.EnqueuePanel(this);
		panel.BringIn();
	}
	
	public override void OnDismiss()
	{
		if(!isActive) return;
		isActive = false;
		MaskUI.OnMaskTap -= OnDismiss;
		panel.AddTempTransitionDelegate(TransitionDelegate);
		panel.Dismiss();
	}
	
	/// <summary>
	/// Temporary delegate that runs when the dismiss transition ends; it removes the mask,
	/// deactivates the panel and takes it off the outer UI queue.
	/// </summary>
	void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		GameController.Instance.DisactiveMask();
		gameObject.SetActive(false);
		OutUIMgr.Instance.DequeuePanel(this);
	}
	
	void OnCountryRatioSuccess(object result)
	{
		if(result.GetType() == typeof(string)) {
			Debug.LogError(result.GetType().Name + " / " + result);
		}
		Hashtable retTable = (Hashtable)result;
		// Reuses the dictionary by clearing it, so stale counts from an earlier reply do not
		// remain.
		if(countryCntDic == null) {
			countryCntDic = new Dictionary<string, int>();
		} else {
			countryCntDic.Clear();
		}
		foreach(DictionaryEntry entry in retTable) {
			countryCntDic.Add(entry.Key.ToString(), int.Parse(entry.Value.ToString()));
		}
		RefreshCountryRate();
	}
	
	void OnCountryRatioFailed(object result)
	{
	}
	
	private void RefreshCountryRate()
	{
		// Shows 50% when no counts are loaded or totalCnt is 0, which also avoids dividing by
		// zero. For example, USA 30 of totalCnt 90 gives 33.33, which rounds to 33.
		int percentage = 50;
		int totalCnt = 0;
		if(countryCntDic != null) {
			countryCntDic.TryGetValue("totalCnt", out totalCnt);
			if(totalCnt != 0) {
				if(country == Country.USA) {
					int cnt = 0;
					countryCntDic.TryGetValue("USA", out cnt);
					percentage = Mathf.RoundToInt((float)cnt / (float)totalCnt * 100f);
				} else if(country == Country.DE) {
					int cnt = 0;
					countryCntDic.TryGetValue("DE", out cnt);
					percentage = Mathf.RoundToInt((float)cnt / (float)totalCnt * 100f);
				}
			}
		}
		text_rate.Text = percentage + "% Choosed";
		
	}
	
	/// <summary>
	/// Blocks all UI input until the server answers; the error and timeout handlers unblock it, and
	/// a successful reply loads a new scene instead.
	/// </summary>
	public void SwitchCountry(Country _country)
	{
		UIManager.instance.blockInput = true;
		switchCountry = _country;
		
		Dictionary<string, string> urlDic = new Dictionary<string, string>();
		// The country is sent as its enum integer under the key "country".
		urlDic.Add("country", ((int)switchCountry).ToString());
		GameController.WWW.SyncData("profile:getOrCreateUserData", urlDic, OnUserInfoUpdateSuccess, OnUserInfoUpdateError, OnUserInfoUpdateTimeout, false);
	}
	
	void OnUserInfoUpdateSuccess(object result)
	{
		if(result.GetType() == typeof(string)) {
			Debug.LogError(result.GetType().Name + " / " + result);
			UIManager.instance.blockInput = false;
			return;
		}
		
		Hashtable array = (Hashtable)result;
		foreach(DictionaryEntry entry in array) {
			Debug.LogError(entry.Key + "   => :" + entry.Value);
		}
		
		Player.Instance.ImportUserInfoFromHashtable(array);
		
		LoadingUtil._inst.LoadScene("Main_New");
		
	}
	
	void OnUserInfoUpdateError(object result)
	{
		Debug.LogError("Update Error");
		UIManager.instance.blockInput = false;
	}
	
	void OnUserInfoUpdateTimeout()
	{
		Debug.LogError("UserInfo Update Timeout!");
		UIManager.instance.blockInput = false;
	}
	
	/// <summary>
	/// Sends the same profile request as SwitchCountry but with the key "countryId". On success it
	/// continues with OnUserCreateSuccess.
	/// </summary>
	void CreateUserData(Country _country)
	{
		if(GameController.isDebugMode())
			Debug.Log("Create User Data...");
		UIManager.instance.blockInput = true;
		Dictionary<string, string> urlDic = new Dictionary<string, string>();
		urlDic.Add("countryId", ((int)_country).ToString());
		GameController.WWW.SyncData("profile:getOrCreateUserData", urlDic, OnUserCreateSuccess, OnUserCreateError, OnUserCreateTimeout, false);
	}
	
	void OnUserCreateSuccess(object result)
	{
		if(result.GetType() != typeof(Hashtable)) {
			Debug.LogError("result type error");
			return;
		}
		
		if(GameController.isDebugMode())
			Debug.Log("User Date Create Success: ");
		
		Player.Instance.ImportUserInfoFromHashtable(result as Hashtable);
		
		Dictionary<string, string> urlDic = new Dictionary<string, string>();
		// A null alias is replaced with "TempPlayer" before it is posted together with gold,
		// silver, army and mission data.
		if(Player.Instance.UserAlias == null) {
			Player.Instance.SetUserAlias("TempPlayer");
		}
		urlDic.Add("userAlias", Player.Instance.UserAlias);
		
		urlDic.Add("gold", Player.Instance.Gold.ToString());
		urlDic.Add("silver", Player.Instance.Silver.ToString());
		urlDic.Add("armyData", Player.Instance.ExportArmyDataToJson());
		urlDic.Add("missionData", MissionManager.Instance.ExportMissionResultData());
		
		Player.Instance.PostPlayerData(urlDic, OnPostNewPlayerDataSuccess, OnUserCreateError, OnUserCreateTimeout, false);
		
	}
	
	void OnUserCreateError(object result)
	{
		Debug.LogError(result);
	}
	
	void OnUserCreateTimeout()
	{
		Debug.LogError("UserInfo Upload Timeout!");
	}
	
	void OnPostNewPlayerDataSuccess(object result)
	{
		if(result.GetType() != (typeof(Hashtable))) {
			Debug.LogError("result type error");
			return;
		}
		
		if(GameController.isDebugMode())
			Debug.Log("User Post new Player Data Success: ");
		OnUploadSuccess();
	}

	#endregion
	
}
