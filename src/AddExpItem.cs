/*
 * Animates one unit's experience gain. Init stores the unit code and the gained amount, sets the
 * name and icons, and runs ShowEffect, which works out the starting and ending rank and bar fill.
 * After a 0.5 s delay, Update fills inBar at barSpeed per second. For each rank gained it fills
 * the bar to 1, resets both bars and bumps the shown rank, then fills to the final fraction.
 * Player's stored experience is taken to already include the gain, so the starting value is found
 * by subtracting it.
 */
using System;
using UnityEngine;

public class AddExpItem : MonoBehaviour
{
    public UIProgressBar outBar;
    public UIProgressBar inBar;
    public SpriteText textExpAdd;
    public SpriteText txt_levelFrom;
    public SpriteText txt_levelTo;

    public SpriteText textName;
    public PackedSprite ps_unitIcon;
    public PackedSprite ps_unitLevelIcon;

    float initBarVal;
    float targetBarVal;
    int levelAdd;
    string armyCode;
    int expAdd;
    bool inited;
    bool isShowing;
    int levelFrom;
    int levelTo;

    /// <summary>
    /// Vertical offset of the level icon for each frame index 0..5; RefreshUnitLevelIcon indexes it
    /// with level minus one.
    /// </summary>
    float[] levelIconOffset = new float[] { 0, 2, 5, 6.5f, 7.5f, 8 };
    Vector3 levelIconLocalPos = new Vector3(-98.4f, -18, -3);

    void Start()
    {
        started = true;
    }

    void OnEnable()
    {
        RefreshUnitIcon();
        RefreshUnitLevelIcon();
    }


    bool started = true;
    static float barSpeed = 0.5f;
    public void Init(string _armyCode, int _expAdd)
    {
        armyCode = _armyCode;
        expAdd = _expAdd;
        inited = true;
        if (started && inited)
        {
            ShowEffect();
        }

        gameObject.name = armyCode;
        textName.Text = LanguageManager.Inst.GetText(armyCode);

        RefreshUnitIcon();
        RefreshUnitLevelIcon();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void RefreshUnitLevelIcon()
    {
        if (armyCode != null && Player.Instance != null)
        {
            int level = Player.GetUnitLevel(armyCode);
            // Turns the level into a zero-based frame index. Level 0 stays 0, so levels 0 and 1
            // share frame 0 and the same offset.
            if (level > 0)
            {
                level--;
            }
            ps_unitLevelIcon.PlayAnim(level);
            ps_unitLevelIcon.transform.localPosition = levelIconLocalPos + Vector3.up * levelIconOffset[level];
        }
    }

    void RefreshUnitIcon()
    {
        if (armyCode != null && ps_unitIcon != null && armyCode != null)
        {
            int iconFrame = GUIDataManager.Inst.GetUnitIconFrameIndex(armyCode);
            ps_unitIcon.PlayAnim(0, iconFrame);

        }
    }

    /// <summary>
    /// Returns the fraction of the current level's upgrade cost already earned: (exp − minimum
    /// total exp for the current level) / exp needed to upgrade. Example: a level starting at 100
    /// with an upgrade cost of 200 gives exp 150 → 50/200 = 0.25. exp is truncated to int first.
    /// </summary>
    public static float GetUpgradeProgress(string _unitCode, float exp)
    {
        int totalExp = (int)exp;
        int _curLv = UnitWeightData.Instance.CalcUnitLevel(_unitCode, totalExp);
        int _expToLv = UnitWeightData.Instance.CalcUnitMinTotalExp(_unitCode, _curLv);
        int _totalExpToCurUpgrade = (int)exp - _expToLv;
        float result = (float)_totalExpToCurUpgrade / (float)(UnitWeightData.Instance.CalcUnitUpgradeExp(_unitCode, _curLv));
        return result;
    }

    void ShowEffect()
    {
        if (isShowing)
        {
            return;
        }

        int curExp = Player.Instance == null ? 0 : Player.GetUnitsExp(armyCode);
        // Subtracts the gain to get the experience before the fight, floored at 0.
        curExp -= expAdd;
        if (curExp < 0)
        {
            curExp = 0;
        }

        levelFrom = DataUtil.GetUnitLevel(armyCode, curExp);
        levelTo = DataUtil.GetUnitLevel(armyCode, curExp + expAdd);

        // Any unit code containing "T4" reports its new level to the "tank" achievement count.
        if (armyCode.Contains("T4"))
        {
            AchievementMgr.Inst.SetAchievementCount("tank", levelTo);
        }
        // When the starting rank is 6, both ends become 5. The labels then read RANK 5 and RANK 6,
        // and no level-up loop runs.
        if (levelFrom == 6)
        {
            levelFrom = 5;
            levelTo = 5;
        }
        levelAdd = Mathf.Max(levelTo - levelFrom, 0);

        txt_levelFrom.Text = "RANK " + levelFrom;

        // The next-rank label shows MAX once levelTo is 6 or more.
        if (levelTo + 1 > 6)
        {
            txt_levelTo.Text = "MAX";
        }
        else
        {
            txt_levelTo.Text = "RANK " + (levelTo + 1);
        }

        initBarVal = GetUpgradeProgress(armyCode, curExp);

        targetBarVal = GetUpgradeProgress(armyCode, curExp + expAdd);
        outBar.Value = initBarVal;
        inBar.Value = initBarVal;
        textExpAdd.Text = "+" + expAdd;
        // With no gain, the inner bar is emptied and no animation is scheduled, so Update does
        // nothing.
        if (expAdd == 0)
        {
            inBar.Value = 0;
            isShowing = false;
            return;
        }

        Invoke("DelayShow", 0.5f);
    }

    void DelayShow()
    {
        isShowing = true;
    }

    void Update()
    {

        if (isShowing)
        {
            // Final partial fill: it stops once targetBarVal is reached, which can be overshot by
            // up to one frame's increment.
            if (levelAdd == 0)
            {
                if (inBar.Value < targetBarVal)
                {
                    inBar.Value += Time.deltaTime * barSpeed;
                    
                }
                else
                {
                    isShowing = false;
                }
            }
            else
            {
                if (inBar.Value < 1f)
                {
                    inBar.Value += Time.deltaTime * barSpeed;
                }
                else
                {
                    // Each time inBar reaches 1, one gained level is used up and both bars restart
                    // from 0. A two-level gain fills the bar twice before the last fill to
                    // targetBarVal.
                    levelAdd--;
                    levelFrom++;
                    txt_levelFrom.Text = "RANK " + levelFrom;
                    
                    outBar.Value = 0;
                    inBar.Value = 0;
                }
            }

        }

    }
}
