/*
 * Spawns enemy units on timers for normal, resource-limited and time-limited missions. Start
 * selects the wave data by mission type, sets the AI unit level and computes the spawn intervals.
 * It also repeats DecreaseCreateInterval so the intervals shrink over time until the data reports
 * no further change. Update compares the time since the last spawn of each kind with that kind's
 * interval. CreateNormal spawns a batch and CreateSupport places one support unit. GameEndEvent
 * removes the component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaveControl_Normal : MonoBehaviour
{
    WaveDataItem waveData;

    float lastCreateNormalTime;

    float lastCreateSupportTime;

    /// <summary>
    /// float.MaxValue means nothing spawns until RefreshCreateInterval assigns a real interval.
    /// </summary>
    float createNormalInterval = float.MaxValue;

    float createSupportInterval = float.MaxValue;

    void Awake()
    {
        Messenger.AddListener("GameEndEvent", OnGameEnd);
    }

    void Start()
    {
        InitWave();
    }

    void Update()
    {
        // With an interval of 10 and a last spawn at time 5, a batch fires on the first frame
        // after time 15.
        if (Time.time - lastCreateNormalTime > createNormalInterval)
        {
            CreateNormal();
        }
        if (Time.time - lastCreateSupportTime > createSupportInterval)
        {
            CreateSupport();
        }
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
    }

    protected void InitWave()
    {
        // Both timers start at InitWave, so the first batch waits one full interval.
        lastCreateNormalTime = lastCreateSupportTime = Time.time;

        switch (MissionManager.Instance.CurMissionType)
        {
            case MissionType.Normal:
                waveData = WaveDataManager.Instance.GetNormalDataItem(MissionManager.Instance.CurMission);
                break;

            case MissionType.ResourceLimit:
                MissionRecord rRecord = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
                // The data key is built from the mission level, so level 3 loads "rLimit_3";
                // time-limited missions use "tLimit_" the same way.
                waveData = WaveDataManager.Instance.GetNormalDataItem("rLimit_" + rRecord.GetMissionLevel());
                break;

            case MissionType.TimeLimit:
                MissionRecord tRecord = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
                waveData = WaveDataManager.Instance.GetNormalDataItem("tLimit_" + tRecord.GetMissionLevel());
                break;
        }
        // Mission types other than the three cases leave waveData null at this point.
        GlobalStateKeeper.Instance.SetAIUnitLevel(waveData.UnitLevel);

        waveData.ResetCreateTime();
        RefreshCreateInterval();
        // The first call comes after DecreaseCreateIntervalDelay seconds, then repeats every
        // DecreaseInterval seconds.
        InvokeRepeating("DecreaseCreateInterval", waveData.DecreaseCreateIntervalDelay, waveData.DecreaseInterval);

        waveData.LogData();
    }

    void DecreaseCreateInterval()
    {
        bool isChange = waveData.DecreaseCreateInterval();
        if (isChange)
        {
            RefreshCreateInterval();
        }
        else
        {
            // Once the data reports no change, the repeat is cancelled and the intervals stay
            // fixed.
            CancelInvoke("DecreaseCreateInterval");
        }
    }

    void RefreshCreateInterval()
    {
        if (waveData.NormalList.Count > 0)
        {
            // An empty list gets float.MaxValue so that kind never spawns.
            createNormalInterval = waveData.NormalCreateInterval;
        }
        else
        {
            createNormalInterval = float.MaxValue;
        }

        if (waveData.SupportList.Count > 0)
        {
            createSupportInterval = waveData.SupportCreateInterval;
        }
        else
        {
            createSupportInterval = float.MaxValue;
        }
    }

    //进攻类型
    protected void CreateNormal()
    {
        // The timestamp is set before spawning, so a failed batch still waits a full interval
        // before the next one.
        lastCreateNormalTime = Time.time;
        // Any exception inside the loop abandons the rest of the batch without being reported.
        try
        {
            for (int i = 0; i < waveData.NormalAmount; i++)
            {
                string unitCode = waveData.GetNormalCode();
                int unitLevel = waveData.UnitLevel;
                Vector3 initPos = BornPointMgr.Instance.GetCreateNormalPoint(false, false, unitCode);
                ArmyBuilder.Inst.CreateNormal(false, unitCode, unitLevel, initPos, InitPointType.Origin);
            }
        }
        catch { }
    }

    private void CreateSupport()
    {
        // The timer resets even when no target point is found, so the next attempt waits the full
        // interval.
        lastCreateSupportTime = Time.time;
        string unitCode = waveData.GetSupportCode();

        Vector3 tarPos = Vector3.zero;
        bool hasSuccess = UnitManager2D.Instance.GetSuportTarPoint(unitCode, out tarPos);

        if (hasSuccess)
        {
            int unitLevel = waveData.UnitLevel;
            StartCoroutine(_LateCreate(0f, unitCode, unitLevel, tarPos));
        }
    }

    private IEnumerator _LateCreate(float _waitTime, string _unitCode, int _unitLevel, Vector3 _tarPos)
    {
        yield return new WaitForSeconds(_waitTime);

        ArmyBuilder.Inst.CreateSupport(false, _unitCode, _unitLevel, _tarPos);
    }

    void OnGameEnd()
    {
        Destroy(this);
    }
}
