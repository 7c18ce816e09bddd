/*
 * Keeps the fight clock: after StartFight, RefreshTime fires every second and broadcasts
 * "GameTimeRefresh" with seconds remaining for online and TimeLimit fights or seconds elapsed
 * otherwise, and ends a timed fight when time runs out.
 */
using UnityEngine;

public class FightTimeKeeper : MonoBehaviour {
  const int WARN_TIME = 10;

  float startFightTime;
  float fightLimitTime;
  bool isCountDown;

  public void StartFight() {
    startFightTime = Time.time;
    isCountDown = false;
    // Offline, only TimeLimit counts down; the other listed types get an effectively endless
    // limit.
    bool isPVP = GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE);
    if (isPVP) {
      fightLimitTime = EtceteraValue.onlineLimitTime;
      isCountDown = true;
    } else {
      MissionType mt = MissionManager.Instance.CurMissionType;
      switch (mt) {
        case MissionType.Endless:
          fightLimitTime = float.MaxValue;
          break;

        case MissionType.Normal:
          fightLimitTime = float.MaxValue;
          break;

        case MissionType.ResourceLimit:
          fightLimitTime = float.MaxValue;
          break;

        case MissionType.TimeLimit:
          MissionRecord mr = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
          fightLimitTime = MissionManager.GetLimitTime(mr.GetMissionLevel());
          isCountDown = true;
          break;
        case MissionType.Tutorial:
          fightLimitTime = float.MaxValue;
          break;

        default:
          break;
      }
    }

    InvokeRepeating("RefreshTime", 0f, 1f);
  }

  public void EndFight() {
    CancelInvoke();
  }

  void RefreshTime() {
    float timeElapsed = 0f;
    if (isCountDown) {
      // Remaining time, e.g. limit 120 started at 100 gives 5 at time 215, under WARN_TIME, so the
      // clock sound plays.
      timeElapsed = fightLimitTime - Time.time + startFightTime;
      if (timeElapsed < WARN_TIME && InGameCameraControl.IsExsit) {
        UnitsAudioHelper.PlayClip("clock", InGameCameraControl.Inst.CurPosition, SoundType.fire);
      }
      // On expiry the recorded fight time is the full limit, listeners get 0, and OutTime decides
      // the result.
      if (timeElapsed < 0f) {
        timeElapsed = 0f;
        PlayerCommander2D.Instance.TotalFightTime = (int)fightLimitTime;
        Messenger<float>.Broadcast("GameTimeRefresh", timeElapsed);
        this.OutTime();
        return;
      }
    } else {
      timeElapsed = Time.time - startFightTime;
    }

    PlayerCommander2D.Instance.TotalFightTime = Mathf.RoundToInt(Time.time - startFightTime);

    Messenger<float>.Broadcast("GameTimeRefresh", timeElapsed);
  }

  /// <summary>
  /// Does nothing once the fight has ended; online a timeout is a draw, offline a loss, each after
  /// a 2-second delay.
  /// </summary>
  void OutTime() {
    bool isInFight = GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT);

    if (!isInFight) {
      return;
    }

    bool isPVP = GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE);
    if (isPVP) {
      FightingManager.Inst.GamePlanish(2f);
    } else {
      FightingManager.Inst.GameLost(2f);
    }
  }

  /// <summary>
  /// Backdates the start so elapsed equals _gameTime, e.g. 30 leaves 90 of a 120 limit.
  /// </summary>
  public void ResetGameTime(int _gameTime) {
    this.startFightTime = Time.time - _gameTime;
    this.RefreshTime();
  }
}
