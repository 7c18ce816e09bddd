using System.Text;

/// <summary>
/// The bit flags that GlobalStateKeeper holds in one int. Several can be set at once, so every
/// flag is its own bit and none is 0 (IsInState(0) is always true).
/// A few scripts still test or clear the bits by number: 2 online, 4 Game Center, 8 game end, 16 Photon,
/// 32 in fight, 128 robot, 256 battle scene, 512 tutorial, 1024 Google Play. The constants keep those numbers.
/// 64 is a further bit that is only ever cleared, with the others, and has no name here.
/// </summary>
public static class GameState {
  // In the main menu scene.
  public const int CITY = 1;

  // Any online battle (Photon, Game Center or Google Play), also against the robot.
  public const int IS_ONLINE_MODE = 2;

  // Which network carries the online battle; one at a time.
  public const int GAMECENTER = 4;
  public const int PHOTON = 16;
  public const int GOOGLEPLAY = 1024;

  // From FightingManager.StartFight until EndFight.
  public const int IS_IN_FIGHT = 32;

  // Win, loss, draw or surrender has been decided; every battle start (BattleManager.PrepareLocalBattle,
  // PrepareNetBattle) and the return to the menu (Loading, 1182) clear it as the 8 in their masks.
  public const int GAME_END = 8;

  // The online opponent is the robot (GlobalStateKeeper.IsPVP tests this bit as 128).
  public const int ROBOT = 128;

  // A battle scene is loaded and set up.
  public const int IN_BATTLE = 256;

  // The tutorial battle.
  public const int IS_TUTORIAL_MODE = 512;

  public const int IS_GAME_PAUSED = 1 << 11;

  // Messages go back to this client itself instead of through a network.
  public const int OFFLINE = 1 << 13;
  public const int CAN_TALK = 1 << 14;
  public const int DEBUG = 1 << 15;

  // This client decides for both sides (builds the enemy camp, ends the game at the base lines).
  public const int IS_HOST = 1 << 16;

  // The enemy may field every unit of its country.
  public const int IN_BATTLE_CROSS = 1 << 17;
  public const int PRACTICE = 1 << 18;

  // Maps made by players: a battle on one, and the map editor.
  public const int UGC_BATTLE = 1 << 19;
  public const int EDIT_MAP = 1 << 20;

  public const int CHALLENGE_AI = 1 << 21;
  public const int SEND_MAIL = 1 << 22;
  public const int REMOTE_READY_TO_FIGHT = 1 << 23;

  // Units that have beaten off an attack move on at once.
  public const int IDLE = 1 << 24;

  // How online units are kept in step: a synchronizer object per client, or sent way points.
  public const int NET_SOLO = 1 << 25;
  public const int SINGLE_PLAYER = 1 << 26;

  // Units shown behind the menus, and the battle where each client owns one side's units.
  public const int BACKGROUND = 1 << 27;
  public const int MASSIVE = 1 << 28;

  // Online room: waiting for the other player to start, and waiting to join a room.
  public const int WAIT_OTHER_PLAYER_START = 1 << 29;
  public const int WAIT_JOIN_ROOM = 1 << 30;

  static readonly int[] flags = {
    CITY, IS_ONLINE_MODE, GAMECENTER, PHOTON, GOOGLEPLAY, IS_IN_FIGHT, GAME_END, ROBOT, IN_BATTLE,
    IS_TUTORIAL_MODE, IS_GAME_PAUSED, OFFLINE, CAN_TALK, DEBUG, IS_HOST,
    IN_BATTLE_CROSS, PRACTICE, UGC_BATTLE, EDIT_MAP, CHALLENGE_AI, SEND_MAIL, REMOTE_READY_TO_FIGHT,
    IDLE, NET_SOLO, SINGLE_PLAYER, BACKGROUND, MASSIVE, WAIT_OTHER_PLAYER_START, WAIT_JOIN_ROOM
  };

  static readonly string[] names = {
    "CITY", "IS_ONLINE_MODE", "GAMECENTER", "PHOTON", "GOOGLEPLAY", "IS_IN_FIGHT", "GAME_END", "ROBOT", "IN_BATTLE",
    "IS_TUTORIAL_MODE", "IS_GAME_PAUSED", "OFFLINE", "CAN_TALK", "DEBUG", "IS_HOST",
    "IN_BATTLE_CROSS", "PRACTICE", "UGC_BATTLE", "EDIT_MAP", "CHALLENGE_AI", "SEND_MAIL", "REMOTE_READY_TO_FIGHT",
    "IDLE", "NET_SOLO", "SINGLE_PLAYER", "BACKGROUND", "MASSIVE", "WAIT_OTHER_PLAYER_START", "WAIT_JOIN_ROOM"
  };

  /// <summary>
  /// Names the flags set in the state, joined by " | ", e.g. "IS_ONLINE_MODE | PHOTON". Bits without
  /// a name are written as numbers; no bit at all gives "NONE".
  /// </summary>
  public static string GetStateString(int _state) {
    StringBuilder sb = new StringBuilder();
    int rest = _state;

    for (int i = 0; i < flags.Length; i++) {
      if ((_state & flags[i]) != 0) {
        Append(sb, names[i]);
        rest &= ~ flags[i];
      }
    }

    for (int bit = 0; bit < 32; bit++) {
      int mask = 1 << bit;
      if ((rest & mask) != 0) {
        Append(sb, ((uint)mask).ToString());
      }
    }

    if (sb.Length == 0) {
      return "NONE";
    }

    return sb.ToString();
  }

  static void Append(StringBuilder _sb, string _name) {
    if (_sb.Length > 0) {
      _sb.Append(" | ");
    }

    _sb.Append(_name);
  }
}
