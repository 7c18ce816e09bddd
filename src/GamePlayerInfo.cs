/*
 * Shows both players' names, levels and country flags during a match. Player 1 comes from the
 * local Player and player 2 from RemotePlayerManager. In any state other than 2, the object
 * destroys itself in Start.
 */
using UnityEngine;

public class GamePlayerInfo : MonoBehaviour {
	public SysFontText SText_Player1_Name;
	public SpriteText SText_Player1_Level;
	public SysFontText SText_Player2_Name;
	public SpriteText SText_Player2_Level;
	public PackedSprite Sprite_Player1_Country;
	public PackedSprite Sprite_Player2_Country;
	// Use this for initialization
	void Start () {
		if(GlobalStateKeeper.Instance.IsInState(2)) {
			Init(Player.Instance.playerName, Player.Instance.Level, RemotePlayerManager.Inst.RemotePlayer.PlayerName, RemotePlayerManager.Inst.Level);
			RefreshCountryIcon();
		} else
			Destroy(gameObject);
	}

	private void Init(string player1Name, int player1Level, string player2Name, int player2Level) {
		SText_Player1_Name.Text = player1Name;
		SText_Player1_Level.Text = "Lv " + player1Level;
		SText_Player2_Name.Text = player2Name;
		SText_Player2_Level.Text = "Lv " + player2Level;
	}

	void RefreshCountryIcon() {
		Country player1 = GlobalStateKeeper.Instance.PlayerCountry;
		Country player2 = GlobalStateKeeper.Instance.OppositeCountry;
		// The flag plays the animation named by the Country value's ToString, so each country
		// needs an animation of exactly that name.
		Sprite_Player1_Country.PlayAnim(player1.ToString());
		Sprite_Player2_Country.PlayAnim(player2.ToString());
	}
}
