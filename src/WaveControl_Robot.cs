/*
 * Drives a computer opponent that spawns units from nine build slots. Init must run first:
 * LoadData reads the commander data for cmdLevel and fills the normal and support slots from the
 * unlocked units. It also loads each robot mode's timing ranges and per-slot weights and
 * cooldowns. SwitchRobotMode then sets the two spawn intervals, and StartWave begins the
 * CreateNormal and CreateSupport loops, each of which schedules its own next call with Invoke. For
 * every unit, GetBuildNormal or GetBuildSupport picks a slot at random, weighted among slots whose
 * cooldown has passed. If none qualifies, they fall back to the slot closest to ready.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class RobotBuildData
{
    /// <summary>
    /// Full unit code, built from the country head code plus a short unit code.
    /// </summary>
    public string unitCode;
    public int level;
    /// <summary>
    /// Slot index from 0 to 8; it selects the "wait_posN" and "prob_posN" keys, with N equal to pos
    /// plus 1.
    /// </summary>
    public int pos;
    /// <summary>
    /// Each array has one entry per robot mode, indexed by (int)RobotType, and _LoadPosData fills
    /// one entry per mode.
    /// </summary>
    public int[] probability = new int[3];
    public int[] waitTime = new int[3];
    public override string ToString()
    {
        return string.Format("[RobotBuildData]unitCode :" + unitCode + "level : " + level + "  probability:"+probability + "  waitTime:" + waitTime);
    }
}

public class WaveControl_Robot : MonoBehaviour
{
    int cmdLevel;
    Country aiCountry;
    RCBasicData robotCmdData;
    RobotType curRobotMode;
    [SerializeField]
    List<RobotBuildData> normalList = new List<RobotBuildData>();
    [SerializeField]
    List<RobotBuildData> supportList = new List<RobotBuildData>();
    /// <summary>
    /// Whole seconds, chosen in SwitchRobotMode and passed to Invoke.
    /// </summary>
    int createNormalInterval;
    int createSupportInterval;

    /// <summary>
    /// One entry per slot, storing the truncated Time.time of the slot's last pick. The arrays are
    /// allocated at the end of _LoadUnitsData with zeros, so each slot is ready once Time.time
    /// reaches its wait time.
    /// </summary>
    int[] lastCreateNormalTime;

    int[] lastCreateSupportTime;

    /// <summary>
    /// Entries 0 and 1 give the random range added to the normal interval, and entries 2 and 3 give
    /// the range for the support interval. They are filled per mode by _LoadPosData.
    /// </summary>
    int[] normal_timeAdd = new int[4];

    int[] defense_timeAdd = new int[4];

    int[] attack_timeAdd = new int[4];

    public void Init(RobotType _mode, int _cmdLevel, Country _country)
    {
        cmdLevel = _cmdLevel;
        aiCountry = _country;
        curRobotMode = _mode;
        //加载数据
        LoadData();
        // Must follow LoadData, which supplies robotCmdData and the timeAdd arrays that the
        // interval calculation reads.
        SwitchRobotMode(curRobotMode);
        StartWave();
    }

    void OnDestroy()
    {
        normalList.Clear();
        supportList.Clear();
        normalList = null;
        supportList = null;
    }

    void StartWave()
    {
        // The first batch and the first support attempt each wait one full interval.
        Invoke("CreateNormal", createNormalInterval);
        Invoke("CreateSupport", createSupportInterval);
    }

    void CreateNormal()
    {
        try
        {
            // Each call builds robotCmdData.amount units, picking a slot for each one; an empty
            // slot list returns null and that unit is skipped.
            for (int i = 0; i < robotCmdData.amount; i++)
            {
                RobotBuildData build = GetBuildNormal(curRobotMode);
                if (build == null)
                {
                    continue;
                }
                string unitCode = build.unitCode;
                int unitLevel = build.level;
                Transform bornPoint = BornPointMgr.Instance.GetOriBornPoint(false);
                // All normal units start from the origin born point with InitPointType.Random.
                Vector3 initPos = bornPoint.position;
                ArmyBuilder.Inst.CreateNormal(false, unitCode, unitLevel, initPos, InitPointType.Random);
            }
            // The success path and the catch path both schedule the next call, so an exception
            // does not stop the loop.
            Invoke("CreateNormal", createNormalInterval);
        }
        catch
        {
            Invoke("CreateNormal", createNormalInterval);
        }
    }

    void CreateSupport()
    {
        bool isCreate = false;
        // With ObjectPoolA empty, no support is attempted and the next try comes ten seconds
        // later.
        if (UnitManager2D.Instance.ObjectPoolA.Count >= 1)
        {
            try
            {
                for (int i = 0; i < robotCmdData.amount; i++)
                {
                    RobotBuildData build = GetBuildSupport(curRobotMode);
                    if (build != null)
                    {
                        string unitCode = build.unitCode;
                        int unitLevel = build.level;
                        Vector3 tarPos = Vector3.zero;
                        // Sets the chance of targeting a support point rather than the player's
                        // front: attack mode always uses the front point, defense mode always the
                        // support point, and normal mode splits 50/50.
                        int defenseRranduPr = 50;
                        switch (curRobotMode)
                        {
                            case RobotType.attack:
                                defenseRranduPr = 0;
                                break;
                            case RobotType.defense:
                                defenseRranduPr = 100;
                                break;
                            case RobotType.normal:
                                defenseRranduPr = 50;
                                break;
                        }

                        bool canCreate = false;
                        // The integer Random.Range excludes its maximum and returns 0 to 99, so
                        // 100 always passes and 0 never does.
                        if (UnityEngine.Random.Range(0, 100) < defenseRranduPr)
                        {
                            canCreate = UnitManager2D.Instance.GetSuportTarPoint(unitCode, out tarPos);
                        }
                        else
                        {
                            canCreate = UnitManager2D.Instance.GetPlayerFrontPoint(unitCode, out tarPos);
                        }

                        if (canCreate)
                        {
                            ArmyBuilder.Inst.CreateSupport(false, unitCode, unitLevel, tarPos);
                            isCreate = true;
                        }
                    }
                }

            }
            catch
            {
                Debug.Log("Create support error!");
            }
        }

        // After at least one successful spawn the full interval is used; otherwise the next try
        // comes in ten seconds.
        if (isCreate)
        {
            Invoke("CreateSupport", createSupportInterval);
        }
        else
        {
            Invoke("CreateSupport", 10);
        }
    }

    /// <summary>
    /// Returns a slot by weighted random choice. Ready slots get a running total of probabilities
    /// and cooling slots get 0. Slots weighted 20, 30 and 50, all ready, give totals 20, 50 and
    /// 100, so a draw of 0 to 19 picks slot 0, 20 to 49 slot 1, and 50 to 99 slot 2. If slot 1 is
    /// cooling, the totals become 20, 0 and 70, and a draw of 25 skips slot 1 and picks slot 2.
    /// </summary>
    RobotBuildData GetBuildNormal(RobotType _robotType)
    {
        int _robotTypeIndex = (int)_robotType;
        int normalCount = normalList.Count;
        int resultIndex = 0;
        if (normalCount <= 0)
        {
            return null;
        }
        float curTime = Time.time;
        //是否都在冷却范围内,并且计算概率和
        int[] probabilityArr = new int[normalCount];

        int sum = 0;
        for (int i = 0; i < normalCount; i++)
        {
            // A slot is ready when the seconds since its last pick reach its wait time for the
            // current mode.
            if (curTime - lastCreateNormalTime[i] >= normalList[i].waitTime[_robotTypeIndex])
            {
                sum += normalList[i].probability[_robotTypeIndex];
                probabilityArr[i] = sum;
            }
            else
            {
                probabilityArr[i] = 0;
            }
        }

        // Reached when no slot is ready or every ready slot has probability 0. The slot with the
        // smallest remaining wait is picked even though it is still cooling, and ties go to the
        // lowest index because of the strict comparison.
        if (sum == 0)
        {
            int minWaitTime = int.MaxValue;
            for (int i = 0; i < normalCount; i++)
            {
                // Remaining wait uses truncated time: wait 30, last pick 10 and Time.time 25.7
                // give 30 - (25 - 10) = 15.
                int waitTime = normalList[i].waitTime[_robotTypeIndex] - ((int)curTime - lastCreateNormalTime[i]);
                if (waitTime < minWaitTime)
                {
                    minWaitTime = waitTime;
                    resultIndex = i;
                }
            }
            lastCreateNormalTime[resultIndex] = (int)curTime;
        }
        else
        {
            // The draw runs from 0 to sum - 1. The last nonzero running total equals sum, so some
            // slot always matches.
            int randomResult = UnityEngine.Random.Range(0, sum);
            for (int i = 0; i < normalCount; i++)
            {
                if (randomResult < probabilityArr[i])
                {
                    resultIndex = i;
                    // Only the chosen slot's timestamp is updated, which starts its cooldown.
                    lastCreateNormalTime[i] = (int)curTime;
                    break;
                }
            }
        }
        return normalList[resultIndex];
    }

    /// <summary>
    /// Same selection as GetBuildNormal, applied to the support slots and lastCreateSupportTime.
    /// </summary>
    RobotBuildData GetBuildSupport(RobotType _robotType)
    {
        int _robotTypeIndex = (int)_robotType;
        int supportCount = supportList.Count;
        int resultIndex = 0;

        if (supportCount <= 0)
        {
            return null;
        }

        float curTime = Time.time;

        int[] probabilityArr = new int[supportCount];

        //是否都在冷却范围内,并且计算概率和
        int sum = 0;
        for (int i = 0; i < supportCount; i++)
        {
            // The same readiness check as GetBuildNormal, using the support slot's wait time for
            // the current mode.
            if (curTime - lastCreateSupportTime[i] >= supportList[i].waitTime[_robotTypeIndex])
            {
                sum += supportList[i].probability[_robotTypeIndex];
                probabilityArr[i] = sum;
            }
            else
            {
                probabilityArr[i] = 0;
            }
        }

        if (sum == 0)
        {
            int minWaitTime = int.MaxValue;
            for (int i = 0; i < supportCount; i++)
            {
                int waitTime = supportList[i].waitTime[_robotTypeIndex] - ((int)curTime - lastCreateSupportTime[i]);
                if (waitTime < minWaitTime)
                {
                    minWaitTime = waitTime;
                    resultIndex = i;
                }
            }
            // In the fallback the chosen support slot's cooldown also restarts from now.
            lastCreateSupportTime[resultIndex] = (int)curTime;
        }
        else
        {
            int randomResult = UnityEngine.Random.Range(0, sum);
            for (int i = 0; i < supportCount; i++)
            {
                if (randomResult < probabilityArr[i])
                {
                    resultIndex = i;
                    lastCreateSupportTime[i] = (int)curTime;
                    break;
                }
            }
        }
        return supportList[resultIndex];
    }

    /// <summary>
    /// Public so the mode can change during play. Calls already scheduled with Invoke keep their
    /// old delay, so new intervals apply from the next rescheduling.
    /// </summary>
    public void SwitchRobotMode(RobotType _robotType)
    {
        curRobotMode = _robotType;

        int[] timeAdd = null;
        switch (_robotType)
        {
            case RobotType.normal:
                timeAdd = normal_timeAdd;
                break;
            case RobotType.defense:
                timeAdd = defense_timeAdd;
                break;
            case RobotType.attack:
                timeAdd = attack_timeAdd;
                break;
            default:
                timeAdd = normal_timeAdd;
                break;
        }

        // The integer Random.Range excludes its maximum: a base time of 20 with a range of 0 to 5
        // gives an interval from 20 to 24.
        createNormalInterval = robotCmdData.time + UnityEngine.Random.Range(timeAdd[0], timeAdd[1]);

        createSupportInterval = robotCmdData.supportTime + UnityEngine.Random.Range(timeAdd[2], timeAdd[3]);
    }

    private void LoadData()
    {
        // Loaded first because _LoadUnitsData reads unitLevel from it.
        robotCmdData = RobotDataManager.Inst.GetRCBasicData(cmdLevel);

        // Slots are chosen only from the starting mode's file. Waits and weights are then loaded
        // for all three modes, so a later mode switch reuses the same slots with that mode's
        // values.
        _LoadUnitsData(curRobotMode);

        _LoadPosData(RobotType.attack);

        _LoadPosData(RobotType.defense);

        _LoadPosData(RobotType.normal);
    }

    private void _LoadPosData(RobotType _robotType)
    {
        int[] timeAdd = null;
        string jsonName = null;
        switch (_robotType)
        {
            case RobotType.normal:
                jsonName = "RobotArgsNormal";
                timeAdd = normal_timeAdd;
                break;
            case RobotType.defense:
                jsonName = "RobotArgsDefense";
                timeAdd = defense_timeAdd;
                break;
            case RobotType.attack:
                jsonName = "RobotArgsAttack";
                timeAdd = attack_timeAdd;
                break;
            default:
                jsonName = "RobotArgsNormal";
                timeAdd = normal_timeAdd;
                break;
        }
        // Values in the JSON are strings parsed with int.Parse, so a missing key or a non-numeric
        // value throws here.
        string json = Util.GetRecourceText(jsonName);
        Hashtable argsJsonObj = (Hashtable)MiniJSON.jsonDecode(json);
        string[] strArr;
        string value;
        //读取时间相关
        strArr = ((string)argsJsonObj["normalTimeAdd"]).Split(',');
        timeAdd[0] = int.Parse(strArr[0]);
        timeAdd[1] = int.Parse(strArr[1]);
        strArr = ((string)argsJsonObj["supportTimeAdd"]).Split(',');
        timeAdd[2] = int.Parse(strArr[0]);
        timeAdd[3] = int.Parse(strArr[1]);

        // Must run after _LoadUnitsData because it writes into the slots already in normalList and
        // supportList.
        int _robotTypeIndex = (int)_robotType;
        foreach (RobotBuildData unitData in normalList)
        {
            // The key suffix is one-based, so pos 0 reads "wait_pos1".
            value = (string)argsJsonObj["wait_pos" + (unitData.pos + 1)];
            unitData.waitTime[_robotTypeIndex] = int.Parse(value);
            value = (string)argsJsonObj["prob_pos" + (unitData.pos + 1)];
            unitData.probability[_robotTypeIndex] = int.Parse(value);
        }
        foreach (RobotBuildData unitData in supportList)
        {
            value = (string)argsJsonObj["wait_pos" + (unitData.pos + 1)];
            unitData.waitTime[_robotTypeIndex] = int.Parse(value);
            value = (string)argsJsonObj["prob_pos" + (unitData.pos + 1)];
            unitData.probability[_robotTypeIndex] = int.Parse(value);
        }
    }

    private void _LoadUnitsData(RobotType _robotType)
    {
        //清除当前数据
        normalList.Clear();
        supportList.Clear();
        // Reseeds Unity's global random generator with the current second, from 0 to 59, which
        // also affects every other user of UnityEngine.Random.
        UnityEngine.Random.seed = DateTime.Now.Second;
        string jsonName = null;
        switch (_robotType)
        {
            case RobotType.normal:
                jsonName = "RobotArgsNormal";
                break;
            case RobotType.defense:
                jsonName = "RobotArgsDefense";
                break;
            case RobotType.attack:
                jsonName = "RobotArgsAttack";
                break;
            default:
                jsonName = "RobotArgsNormal";
                break;
        }

        // Short codes of every unit unlocked for cmdLevel; short codes are removed from this list
        // as units are placed, so a unit fills at most one slot in the first two passes.
        List<string> unitLockList = UnlockUnitData.Instance.GetTotalUnlockRobot(cmdLevel);
        List<string> unitNormalList = new List<string>();
        List<string> unitSupportList = new List<string>();

        // Full codes are the country head code plus a short code and are used for spawning.
        string countryHead = DataUtil.GetCountryHeadCode(aiCountry);
        foreach (string unit in unitLockList)
        {
            // Splits unlocked units into support and normal full-code lists for the third pass.
            if (DataUtil.IsSupportShortCode(unit))
            {
                unitSupportList.Add(countryHead + unit);
            }
            else
            {
                unitNormalList.Add(countryHead + unit);
            }
        }

        string json = Util.GetRecourceText(jsonName);
        Hashtable argsJsonObj = (Hashtable)MiniJSON.jsonDecode(json);
        string[] strArr;
        /*随机选择规则
         * 先分配每个位置相关的物品
         * 然后如果某位置上一次没有分配成功，则采用随机分配。
         */
        int posCount = 9;
        // Nine slots: indices 0 to 5 are normal slots (normalCount is 6) and 6 to 8 are support
        // slots.
        bool[] isUsed = new bool[posCount];
        for (int i = 0; i < isUsed.Length; i++)
        {
            isUsed[i] = false;
        }

        List<string> normalEditList = new List<string>();
        List<string> supportEditList = new List<string>();

        // The mode's allowed normal short codes, limited to those unlocked; they are the
        // candidates for the second pass.
        strArr = ((string)argsJsonObj["normalUnitRange"]).Split(',');
        foreach (string keyShort in strArr)
        {
            if (unitLockList.Contains(keyShort))
            {
                normalEditList.Add(keyShort);
            }
        }

        // The key is read under the spelling "supprtUnitRange".
        strArr = ((string)argsJsonObj["supprtUnitRange"]).Split(',');
        foreach (string keyShort in strArr)
        {
            if (unitLockList.Contains(keyShort))
            {
                supportEditList.Add(keyShort);
            }
        }

        int normalCount = 6;
        List<string> tmp_rList;
        //一、按指定随机分配
        for (int i = 0; i < posCount; i++)
        {
            // First pass: each slot has its own candidate list "unit_posN", filtered to units
            // still unlocked and unused.
            strArr = ((string)argsJsonObj["unit_pos" + (i + 1)]).Split(',');
            tmp_rList = new List<string>();
            foreach (string keyShort in strArr)
            {
                // Unlock codes are short codes, so each short key is looked up as it is.
                if (unitLockList.Contains(keyShort))
                {
                    tmp_rList.Add(keyShort);
                }
            }
            // A slot with no remaining candidate stays unused and is left for the next passes.
            if (tmp_rList.Count > 0)
            {
                int rdIndex = UnityEngine.Random.Range(0, tmp_rList.Count);
                string unitShort = tmp_rList[rdIndex];
                RobotBuildData buildData = new RobotBuildData();
                buildData.unitCode = countryHead + unitShort;
                buildData.pos = i;

                // The slot index, not the unit's kind, decides whether the pick becomes a normal
                // or a support slot.
                if (i < normalCount)
                {
                    normalEditList.Remove(unitShort);
                    unitNormalList.Remove(countryHead + unitShort);
                    normalList.Add(buildData);
                }
                else
                {
                    supportEditList.Remove(unitShort);
                    unitSupportList.Remove(countryHead + unitShort);
                    supportList.Add(buildData);
                }
                // The pick leaves unitLockList, so later slots and passes cannot choose it again.
                unitLockList.Remove(unitShort);
                isUsed[i] = true;
            }
        }

        //二、检查所有位置是否都有分配，未分配完，采用专用随机算法:如果是普通位置则从普通中选，支援位置从支援兵中选
        for (int i = 0; i < posCount; i++)
        {
            // Second pass: unfilled slots draw from the mode's normal or support range lists,
            // again limited to units still in unitLockList.
            if (isUsed[i])
            {
                continue;
            }
            tmp_rList = new List<string>();
            if (i < normalCount)
            {
                foreach (string shortKey in normalEditList)
                {
                    if (unitLockList.Contains(shortKey))
                    {
                        tmp_rList.Add(shortKey);
                    }
                }
            }
            else
            {
                foreach (string shortKey in supportEditList)
                {
                    if (unitLockList.Contains(shortKey))
                    {
                        tmp_rList.Add(shortKey);
                    }
                }
            }

            if (tmp_rList.Count > 0)
            {
                int rdIndex = UnityEngine.Random.Range(0, tmp_rList.Count);
                string _shortKey = tmp_rList[rdIndex];
                RobotBuildData buildData = new RobotBuildData();
                buildData.unitCode = countryHead + _shortKey;
                buildData.pos = i;

                if (i < normalCount)
                {
                    normalEditList.Remove(_shortKey);
                    unitNormalList.Remove(countryHead + _shortKey);
                    normalList.Add(buildData);
                }
                else
                {
                    supportEditList.Remove(_shortKey);
                    unitSupportList.Remove(countryHead + _shortKey);
                    supportList.Add(buildData);
                }
                unitLockList.Remove(_shortKey);
                isUsed[i] = true;
            }
        }

        //三、还是有未分配成功的，则随机分配。
        for (int i = 0; i < posCount; i++)
        {
            // Third pass: slots still empty draw from every unlocked unit of the matching kind,
            // using full codes.
            if (isUsed[i])
            {
                continue;
            }
            List<string> editList = null;

            if (i < normalCount)
            {
                editList = unitNormalList;
            }
            else
            {
                editList = unitSupportList;
            }
            // If no unit of the matching kind remains, the slot stays empty, so fewer than nine
            // slots can exist.
            if (editList.Count > 0)
            {
                int rdIndex = UnityEngine.Random.Range(0, editList.Count);
                string unitCode = editList[rdIndex];
                RobotBuildData buildData = new RobotBuildData();
                buildData.unitCode = unitCode;
                buildData.pos = i;

                if (i < normalCount)
                {
                    normalEditList.Remove(unitCode);
                    unitNormalList.Remove(unitCode);
                    normalList.Add(buildData);
                }
                else
                {
                    supportEditList.Remove(unitCode);
                    unitSupportList.Remove(unitCode);
                    supportList.Add(buildData);
                }
                unitLockList.Remove(unitCode);
                isUsed[i] = true;
            }
        }

        // Bonus levels: a total budget per kind, with at most the per-slot amount given to any one
        // slot.
        int normalTotalLevelAdd = int.Parse((string)argsJsonObj["normalTotalLevelAdd"]);
        int normalPerLevelAdd = int.Parse((string)argsJsonObj["normalPerLevelAdd"]);

        int supportTotalLevelAdd = int.Parse((string)argsJsonObj["supportTotalLevelAdd"]);
        int supportPerLevelAdd = int.Parse((string)argsJsonObj["supportPerLevelAdd"]);

        //加等级
        foreach (RobotBuildData unitData in normalList)
        {
            // Base level plus a random share of the remaining budget. With a total of 3 and a
            // per-slot cap of 2, draws of 2 and then 2 give +2 and a capped +1, and every later
            // slot keeps the base level.
            unitData.level = robotCmdData.unitLevel;
            if (normalTotalLevelAdd > 0)
            {
                // Random.Range excludes its maximum, so adding 1 lets a slot receive the full
                // per-slot amount.
                int rdLevelAdd = UnityEngine.Random.Range(0, normalPerLevelAdd + 1);
                if (rdLevelAdd > normalTotalLevelAdd)
                {
                    rdLevelAdd = normalTotalLevelAdd;
                }
                unitData.level += rdLevelAdd;
                normalTotalLevelAdd -= rdLevelAdd;
            }
        }

        foreach (RobotBuildData unitData in supportList)
        {
            // Support slots get the same base level and the same budget scheme, using their own
            // totals.
            unitData.level = robotCmdData.unitLevel;
            if (supportTotalLevelAdd > 0)
            {
                int rdLevelAdd = UnityEngine.Random.Range(0, supportPerLevelAdd + 1);
                if (rdLevelAdd > supportTotalLevelAdd)
                {
                    rdLevelAdd = supportTotalLevelAdd;
                }
                unitData.level += rdLevelAdd;
                supportTotalLevelAdd -= rdLevelAdd;
            }
        }
        // Sized to the final slot counts; the zero entries mean every slot is ready once enough
        // game time has passed.
        lastCreateNormalTime = new int[normalList.Count];
        lastCreateSupportTime = new int[supportList.Count];
    }
}
