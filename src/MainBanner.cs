/*
 * Top banner showing the player's flag, medal, name, level, experience bar, gold and silver.
 * Messenger events refresh single parts, while RefreshAll redraws everything on Start, half a
 * second after Start and on each OnEnable. Start wires the four buttons to the tap handlers by
 * method name.
 */
using UnityEngine;

public class MainBanner : MonoBehaviour
{
    public PackedSprite ps_country;
	public PackedSprite ps_medal;
	public SysFontText text_playerName;
	public SpriteText text_level;
    public SpriteText text_levelVal;
    public SpriteText text_gold;
	public SpriteText text_silver;
	public UIButton btn_profile;
    public UIButton btn_signin;
    public UIButton btn_gold;
    public UIButton btn_silver;
	public UIProgressBar pgBar;
	
    void Awake()
    {
		// Added in Awake and removed only in OnDestroy, so the listeners stay registered while
		// Hide keeps the object inactive.
		Messenger.AddListener("PlayerRefreshGold", OnPlayerGoldRefresh);
		Messenger.AddListener("PlayerRefreshSilver", OnPlayerSilverRefresh);
		Messenger.AddListener("PlayerRefreshLevel", OnPlayerLevelRefresh);
		Messenger.AddListener("ReimportUserProfile", RefreshAll);
		Messenger.AddListener("PlayerChangeName", RefreshName);
    }

    // Use this for initialization
    void Start()
    {
        // Buttons call methods by name, so these strings must match the OnTap method names
        // exactly.
        btn_profile.scriptWithMethodToInvoke = this;
        btn_signin.scriptWithMethodToInvoke = this;
        btn_gold.scriptWithMethodToInvoke = this;
        btn_silver.scriptWithMethodToInvoke = this;
        btn_profile.methodToInvoke = "OnTapProfile";
        btn_signin.methodToInvoke = "OnTapSignin";
        btn_gold.methodToInvoke = "OnTapGoldBtn";
        btn_silver.methodToInvoke = "OnTapSilverBtn";
		
		RefreshAll();
		// Redraws once more, by name, 0.5 seconds later.
		Invoke("RefreshAll", 0.5f);
		Analytics._inst.SetCustomDimension_Level(Player.Instance.Level);
    }

	void OnDestroy(){
        Messenger.RemoveListener("PlayerRefreshGold", OnPlayerGoldRefresh);
		Messenger.RemoveListener("PlayerRefreshSilver", OnPlayerSilverRefresh);
		Messenger.RemoveListener("PlayerRefreshLevel", OnPlayerLevelRefresh);
		Messenger.RemoveListener("ReimportUserProfile", RefreshAll);
		Messenger.RemoveListener("PlayerChangeName", RefreshName);
		
	}

    void OnEnable()
    {
        RefreshAll();
    }

    /// <summary>
    /// Reactivating triggers OnEnable, which redraws the whole banner.
    /// </summary>
    public void Hide(bool _isHide)
    {
        gameObject.SetActive(!_isHide);
    }
	#region Methods
	void RefreshName(){
		if(text_playerName != null){
			text_playerName.Text = Player.Instance.playerName;
		}
	}
	
	void RefreshAll(){
        OnPlayerGoldRefresh();
		OnPlayerSilverRefresh();  
        OnPlayerLevelRefresh();
		// The flag is left unchanged when the country is "NONE".
		if(Player.Instance != null && Player.Instance.Country.ToString() != "NONE")
			ps_country.PlayAnim(Player.Instance.Country.ToString());
		RefreshName();
        if (text_level != null)
        {
            text_level.Text = "LEVEL";
        }
		
		int oddExp = DataUtil.GetOddExp(Player.Instance.Exp, Player.Instance.Level);
		int upgradeNeed = DataUtil.GetCmdLevelUpExp(Player.Instance.Level);
		
		// Experience into the current level divided by the experience needed for the next one: for
		// example, 40 of 160 fills the bar to 0.25.
		pgBar.Value = (float)oddExp / (float)upgradeNeed;
		
		text_gold.Text = Player.Instance.Gold.ToString();
		text_silver.Text = Player.Instance.Silver.ToString();
		
		// Medal frame comes from the rating for the player's rank credit.
		VSRating rating = VSRatingData.GetVSRating(Player.Instance.RankCredit);
		ps_medal.PlayAnim(rating.id);
	}
	#endregion
	
    #region Buttons Operation
    void OnTapProfile()
    {
        OutUIMgr.Instance.GotoPlayerInfoUI();
    }

    void OnTapSignin()
    {
        OutUIMgr.Instance.GotoSignin();
    }

    void OnTapGoldBtn()
    {
        OutUIMgr.Instance.GotoShopPanel(new Cost(CostType.GOLD));
    }

    void OnTapSilverBtn()
    {
        OutUIMgr.Instance.GotoShopPanel(new Cost(CostType.SILVER));
    }
    #endregion

    #region Events Handling
    /// <summary>
    /// Counts up over 1 second from the number currently shown to the current gold. Text that does
    /// not parse starts from 0, since TryParse leaves old_val at 0.
    /// </summary>
    void OnPlayerGoldRefresh()
    {
        if (this.text_gold != null)
        {
            int old_val = 0;
            int.TryParse(this.text_gold.Text, out old_val);
            NumberIncreaseEffect.IncreaseToOnSpriteText(this.text_gold, old_val, Player.Instance.Gold, 1f, null);
        }
    }

    /// <summary>
    /// Same count-up as gold, using silver.
    /// </summary>
    void OnPlayerSilverRefresh()
    {
        if (this.text_silver != null)
        {
            int old_val = 0;
            int.TryParse(this.text_silver.Text, out old_val);
            NumberIncreaseEffect.IncreaseToOnSpriteText(this.text_silver, old_val, Player.Instance.Silver, 1f, null);
        }
    }
    void OnPlayerLevelRefresh()
    {
        if (this.text_levelVal != null)
        {
            text_levelVal.Text = Player.Instance.Level.ToString();
        }
    }
    #endregion
}
