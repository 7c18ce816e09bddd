/*
 * Runs the endless mode's wave loop. GameStartEvent resets AI_Endless.WAVEINDEX to -1. After two
 * seconds StartEndless shows a banner, and two seconds after that RefreshWave advances the index,
 * grants build coins and announces the wave. StartWave then loads that wave's data and spawns
 * normal units one at a time in a coroutine. Spawned units are tracked in curWaveLiveUnits;
 * UnitDestroy removes them, and once spawning has finished and the list is empty, WaveComplated
 * starts the next cycle. Meanwhile Update creates support units on their own timer, and reaching
 * index 60 ends the game as a win.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaveControl_Endless : MonoBehaviour
{
    private const int BUILD_COIN_PER_WAVE = 200;
    private float supportWaitTime = 0;
    private float createSupportInterval;
    private AreaLimit areaLimit;
    /// <summary>
    /// Holds the enemy units of the current wave that are still alive; its emptiness decides when a
    /// wave is complete.
    /// </summary>
    private List<BasicUnit> curWaveLiveUnits = new List<BasicUnit>();
    WaveDataItem waveData;

    /// <summary>
    /// True while _CreateNormal still has units to spawn, which keeps an early kill from ending the
    /// wave too soon.
    /// </summary>
    private bool isCreating = false;

    void Awake()
    {
        Messenger.AddListener("GameStartEvent", OnGameStart);
        Messenger.AddListener("GameEndEvent", OnGameEnd);
        UnitManager2D.UnitDestroyEvent += UnitDestroy;
    }

    void Start()
    {
        areaLimit = FindObjectOfType(typeof(AreaLimit)) as AreaLimit;
        if (areaLimit != null)
        {
            areaLimit.StartWork();
        }
        else
        {
            Debug.LogError("Here is not AreaLimit in Endless scene!");
        }
    }

    void Update()
    {
        // waveData is null until the first StartWave, and the timer keeps growing meanwhile, so
        // the first support attempt can come on the first frame after wave data is loaded.
        if (waveData != null && this.supportWaitTime > this.createSupportInterval)
        {
            if (this.CreateSupport())
            {
                supportWaitTime = 0;
            }
            else
            {
                // A failed attempt sets the timer to ten seconds below the interval, so it retries
                // after about ten seconds. For example, an interval of 30 sets the timer to 20.
                supportWaitTime = createSupportInterval - 10;
            }
        }
        else
        {
            this.supportWaitTime += Time.deltaTime;
        }
    }
    void OnDestroy()
    {
        Messenger.RemoveListener("GameStartEvent", OnGameStart);
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
        UnitManager2D.UnitDestroyEvent -= UnitDestroy;
        curWaveLiveUnits.Clear();
        curWaveLiveUnits = null;
    }

    private void StartEndless()
    {
        PopDialog("ENDLESS CHANLENGE", 50);
        Invoke("DismissDialog", 2f);
        Invoke("RefreshWave", 4f);
    }

    private void RefreshWave()
    {
        // The index starts at -1, so the first refresh makes it 0 and the banner reads "WAVE 1".
        AI_Endless.WAVEINDEX++;

        // Reaching 60 declares a win after two seconds and schedules no further wave.
        if (AI_Endless.WAVEINDEX == 60)
        {
            FightingManager.Inst.GameWin(2f);
        }
        else
        {
            if (AI_Endless.WAVEINDEX >= 0)
            {
                PlayerCommander2D.Instance.AddBuildCoin(BUILD_COIN_PER_WAVE);
            }
            PopDialog("WAVE " + (AI_Endless.WAVEINDEX + 1), 50);
            Invoke("DismissDialog", 2f);
            Invoke("StartWave", 2f);

            Messenger.Broadcast("EndlessWaveIncrease");
        }
    }

    private void StartWave()
    {
        // Data items are one ahead of the index, so index 0 loads item 1.
        int waveIndex = AI_Endless.WAVEINDEX == 60 ? 60 : AI_Endless.WAVEINDEX + 1;
        waveData = WaveDataManager.Instance.GetEndlessDataItem(waveIndex);
        waveData.ResetCreateTime();

        // A wave without support units gets float.MaxValue, so the timer in Update never passes
        // it.
        if (waveData.SupportList.Count > 0)
        {
            createSupportInterval = waveData.SupportCreateInterval;
        }
        else
        {
            createSupportInterval = float.MaxValue;
        }

        waveData.ResetCreateTime();

        waveData.LogData();

        // The AI unit level is set globally before any unit of this wave is created.
        GlobalStateKeeper.Instance.SetAIUnitLevel(waveData.UnitLevel);

        CreateNormal();
    }

    private void WaveComplated()
    {
        PopDialog("WAVE COMPLETED!", 50);
        Invoke("DismissDialog", 2f);
        Invoke("RefreshWave", 4f);
    }

    private void PopDialog(string _message, int size = 50)
    {
        GameUIMgr.Instance.PopMessageDialog(0.5f, _message, size, HelpIconType.None);
    }

    private void DismissDialog()
    {
        // Dismiss dialog
        GameUIMgr.Instance.DismissMessageDialog();
    }

    //进攻类型
    protected void CreateNormal()
    {
        StartCoroutine(_CreateNormal());
    }

    private IEnumerator _CreateNormal()
    {
        // Set before any spawn so UnitDestroy cannot complete the wave while units are still to
        // come.
        isCreating = true;
        //建造敌方单位
        Transform _bornPoint = BornPointMgr.Instance.GetOriBornPoint(false);
        Vector3 initPos = _bornPoint.position;
        int unitLevel = waveData.UnitLevel;

        // If the wave spawns no normal units the flag is cleared here. No death event follows,
        // so WaveComplated is triggered directly.
        if (waveData.NormalAmount == 0) { isCreating = false; Invoke("WaveComplated", 1f); }
        // Units are spawned 0.4 seconds apart, and isCreating is cleared right after the last one
        // with no wait after it.
        for (int i = 0; i < waveData.NormalAmount; i++)
        {
            string unitCode = waveData.GetNormalCode();
            // The x position comes from the born point and the y position is randomized per unit
            // along the road.
            initPos.y = RoadManager.GetRandomY();
            List<BasicUnit> unitList = ArmyBuilder.Inst.CreateNormal(false, unitCode, unitLevel, initPos, InitPointType.Origin);
            // One call may return several units, and every one of them is tracked for wave
            // completion.
            if (unitList != null && unitList.Count > 0)
            {
                int count = unitList.Count;
                for (int k = 0; k < count; k++)
                    curWaveLiveUnits.Add(unitList[k]);
            }
            //死亡的时候直接移除，所以这里不用判断他是否销毁了

            if (i == waveData.NormalAmount - 1) isCreating = false;
            else yield return new WaitForSeconds(0.4f);
        }
    }

    private bool CreateSupport()
    {
        //4.11是出了数组越界的问题，检查一下了
        if (UnitManager2D.Instance.ObjectPoolA.Count < 1) return false;
        // The early return above reports failure when ObjectPoolA is empty, which makes Update
        // retry in about ten seconds.
        string unitCode = waveData.GetSupportCode();
        Vector3 tarPos = Vector3.zero;
        // When no target point is found, nothing is spawned and the false result triggers the
        // shorter retry in Update.
        bool hasSuccess = UnitManager2D.Instance.GetSuportTarPoint(unitCode, out tarPos);
        if (hasSuccess)
        {
            int unitLevel = waveData.UnitLevel;
            StartCoroutine(_LateSupport(0f, unitCode, unitLevel, tarPos));
        }
        return hasSuccess;
    }

    private IEnumerator _LateSupport(float _waitTime, string _unitCode, int _unitLevel, Vector3 _tarPos)
    {
        yield return new WaitForSeconds(_waitTime);

        ArmyBuilder.Inst.CreateSupport(false, _unitCode, _unitLevel, _tarPos);
    }

    private void OnGameStart()
    {
        curWaveLiveUnits.Clear();
        // -1 so the first RefreshWave yields index 0.
        AI_Endless.WAVEINDEX = -1;

        Messenger.Broadcast("EndlessWaveIncrease");

        Invoke("StartEndless", 2f);
    }

    private void OnGameEnd()
    {
        // Only this component is destroyed; its OnDestroy unhooks the message and unit-destroy
        // listeners.
        Destroy(this);
    }

    private void UnitDestroy(BasicUnit _bo)
    {
        // Only units whose IsA is false and that are not AIRFORCE affect the wave count.
        if (!_bo.IsA && _bo.Category != ArmyCategory.AIRFORCE)
        {
            //如果戳到的是战友，则不计数。
            curWaveLiveUnits.Remove(_bo);
            // The wave completes only when spawning has finished and no tracked unit remains.
            if (!this.isCreating && curWaveLiveUnits.Count == 0)
            {
                Invoke("WaveComplated", 1f);
            }
        }
    }
}
