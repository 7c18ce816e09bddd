/*
 * Fills the player profile card from Player.Instance: name, level, title, skill rating, game
 * counts and a medal sprite chosen by country. It also creates the settings panel on demand and
 * destroys it together with itself.
 */
using UnityEngine;
using Dxxx;

public class PlayerInfoUI : MonoBehaviour
{
	public SpriteText text_PlayerName;
	public SpriteText text_PlayerLevel;
	public SpriteText text_PlayerTitle;
	public SpriteText text_btn_rename;
	public SpriteText text_btn_setting;
	public SpriteText text_skillRating;
	public SpriteText text_skillRatingVal;
	public SpriteText text_game_cnt;
	public SpriteText text_win_cnt;
	public UIProgressBar bar_game_total;
	public UIProgressBar bar_game_win;
	public PackedSprite sprite_medal;
		
	public SettingUI settingUI;

	protected void Awake()
	{
	    if (sprite_medal == null)
		{
	        // A medal is loaded by country only when none is assigned in the scene. It is parented
	        // beside the title, placed at x = -324 and doubled in size.
	        string path = (Player.Instance.Country == Country.USA) ? "Prefab/UI/BG_Medal_USA" : "Prefab/UI/BG_Medal_RUS";
	        sprite_medal = (Instantiate(Resources.Load(path)) as GameObject).GetComponent<PackedSprite>();
			sprite_medal.transform.parent = text_PlayerTitle.transform.parent;
	        sprite_medal.transform.localPosition = new Vector3(-324, 0, -10);

	        sprite_medal.SetSize(sprite_medal.width * 2, sprite_medal.height * 2);
		}
        // The animation index is the level minus one, so level 1 uses index 0.
        sprite_medal.DoAnim(Player.Instance.Level - 1);
	}

	void Start()
	{
		text_PlayerName.Text = Player.Instance.playerName;
		int level = Player.Instance.Level;

		text_PlayerLevel.Text = level.ToString();
		// The title number is level divided by 3, rounded up: levels 1–3 give 1 and level 7 gives
		// 3.
		text_PlayerTitle.Text = LanguageManager.Inst.GetText("TITLE_") + Mathf.CeilToInt(level / 3f);

		text_btn_rename.Text = LanguageManager.Inst.GetText("RENAME");
		text_btn_setting.Text = LanguageManager.Inst.GetText("SETTING");
		text_skillRating.Text = LanguageManager.Inst.GetText("SKILL_RATING");
		string games = LanguageManager.Inst.GetText("GAMES");
		text_game_cnt.Text = Player.Instance.TotalGameTimes + games;
		text_win_cnt.Text = (Player.Instance.WinOnline + Player.Instance.WinOffline) + games;
		
		text_skillRatingVal.Text = Player.Instance.RankCredit.ToString();
		
		bar_game_win.Value = 1/6f;
		// The bar fills against 300 games, so 150 games gives 0.5.
		bar_game_total.Value = Player.Instance.TotalGameTimes / 300f;
		
		Vector3 pos = text_win_cnt.transform.localPosition;
		// Each count label moves left by the unfilled share of its bar's width, which keeps it
		// near the end of the fill; a value of 0.5 on a 200-wide bar shifts it 100.
		pos.x -= (1 - bar_game_win.Value) * bar_game_win.width;
		text_win_cnt.transform.localPosition = pos;
		
		pos = text_game_cnt.transform.localPosition;
		pos.x -= (1 - bar_game_total.Value) * bar_game_total.width;
		text_game_cnt.transform.localPosition = pos;
	}

	void OnDestroy()
	{
		if(settingUI != null)
		{
			Destroy(settingUI.gameObject);
		}
	}

	public void OnBringIn()
	{
	}

	public void OnDismiss()
	{
	}

	private void OnTapBack()
	{
		OnDismiss();
		OutUIMgr.Instance.GotoMain();
	}

	private void OnTapSetting()
	{
		if(settingUI == null)
		{
			// The settings panel is created once and kept, and later taps reuse it.
			transform.localPosition = Vector3.forward * 30;
			settingUI = (Instantiate(Resources.Load("Prefab/UI/SettingUI")) as GameObject).GetComponent<SettingUI>();
		}
		BlockUI(true);
		settingUI.MoveIn();
	}

	public void BlockUI(bool ifShouldBlock)
	{
		UIButton[] buttons = transform.GetComponentsInChildren<UIButton>();
		for(int i = 0 ; i < buttons.Length ; i++)
		{
			buttons[i].controlIsEnabled = (!ifShouldBlock);
		}
	}
}
