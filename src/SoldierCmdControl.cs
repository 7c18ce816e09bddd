/*
 * Keeps at most one commander unit per side on the field in a battle, with codes built from the
 * country's head code plus CODE. Each side's first commander is scheduled 180 seconds after Start.
 * When one is destroyed, another is scheduled after the same delay. Unit start and destroy events
 * keep a live count per side. The B side gets commanders only outside PVP and Endless missions.
 */
using UnityEngine;

public class SoldierCmdControl : MonoBehaviour
{
    private const int CREATE_INTERVAL = 180;
    public const string CODE = "E9";
    /// <summary>
    /// Live commander counts per side, raised when a unit with CODE in its code finishes starting
    /// and lowered when it is destroyed.
    /// </summary>
    private int cmdCnt_A = 0;
    private int cmdCnt_B = 0;

    // Use this for initialization

    void Awake()
    {
        UnitManager2D.UnitStartedEndEvent += UnitStartedEnd;
        UnitManager2D.UnitDestroyEvent += UnitDestroy;
    }

    void Start()
    {
        CreateCommanderDelay(true);
        CreateCommanderDelay(false);
    }

    void OnDestroy()
    {
        UnitManager2D.UnitStartedEndEvent -= UnitStartedEnd;
        UnitManager2D.UnitDestroyEvent -= UnitDestroy;
    }

    private void CreateCommanderDelay(bool _isA)
    {
        if (_isA)
        {
            // The A side skips scheduling while a spawn is already pending; the B side has no such
            // check.
            if (!IsInvoking("CreateA"))
            {
                Invoke("CreateA", CREATE_INTERVAL);
            }
        }
        else
        {
            // No commanders are scheduled for the opponent in PVP or in Endless missions.
            bool _can = true;
            if (GlobalStateKeeper.Instance.IsPVP())
            {
                _can = false;
            }
            else
            {
                if (MissionManager.Instance.CurMissionType == MissionType.Endless)
                {
                    _can = false;
                }
            }
            if (_can)
            {
                Invoke("CreateB", CREATE_INTERVAL);
            }
        }
    }

    private void CreateA()
    {
        // Spawns only when no commander of that side is alive when the timer fires.
        if (cmdCnt_A < 1)
        {
            CreateCommander(true);
        }
    }

    private void CreateB()
    {
        if (cmdCnt_B < 1)
        {
            CreateCommander(false);
        }
    }

    private void CreateCommander(bool _isA)
    {
        // A timer firing outside an active fight creates nothing and does not reschedule itself.
        if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
        {
            return;
        }
        Country _country = _isA ? GlobalStateKeeper.Instance.PlayerCountry : GlobalStateKeeper.Instance.OppositeCountry;
        // For example, a country head code H gives the unit code "H" + "E9".
        string _unitCode = DataUtil.GetCountryHeadCode(_country) + CODE;
        if (_isA)
        {
            PlayerCommander2D.Instance.CreateNormalArmy(_unitCode, true);
        }
        else if (OppositeCommander2D.IsExsit)
        {
            OppositeCommander2D.Instance.CreateArmy(_unitCode, true);
        }
    }

    private void UnitStartedEnd(BasicUnit _unit)
    {
        if (_unit.UnitCode.Contains(CODE))
        {
            if (_unit.IsA)
            {
                cmdCnt_A++;
            }
            else
            {
                cmdCnt_B++;
            }
        }
    }

    private void UnitDestroy(BasicUnit _unit)
    {
        if (_unit.UnitCode.Contains(CODE))
        {
            if (_unit.IsA)
            {
                cmdCnt_A--;
            }
            else
            {
                cmdCnt_B--;
            }
            // Every destroyed commander schedules a replacement for its side.
            CreateCommanderDelay(_unit.IsA);
        }
    }
}
