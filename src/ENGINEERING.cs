/*
 * Heals nearby units through an added MedicComponent and lays a mine after a timed cast. CastSkill
 * records buildTime and halts the unit. Update then waits EtceteraValue.buildMineTime seconds,
 * asks MineManager for a mine at buildPos and returns to idle. Moving, dying or regressing clears
 * buildTime, which cancels the pending mine.
 */
using UnityEngine;

public class ENGINEERING : SimpleTank
{
    private MedicComponent mc;
    public SkillMgr mySKM;
    public Transform buildPos;
    private Vector3 pointPos;
    public RectMaskEffect progBar;

    /// <summary>
    /// -1 means no build is in progress; any other value is the Time.time at which the cast began.
    /// </summary>
    public float buildTime = -1f;

    protected override string GetGunTransName()
    {
        return "body";
    }

    public override void Regression()
    {
        base.Regression();
        buildTime = -1f;
    }

    protected override void InitCompleted()
    {
        base.InitCompleted();
        if (mc == null)
        {
            // Added only once; later inits reuse the same component and just run Init again.
            mc = gameObject.AddComponent<MedicComponent>();
            mc.SetRange(350f);
        }
        mc.Init(this);

        mySKM.SetUp(this);
        ResetBuildState();
    }

    public override void StartMove()
    {
        ResetBuildState();
        base.StartMove();
    }

    public override void MoveProgress()
    {
        ResetBuildState();

        base.MoveProgress();
    }

    public override void StartDie()
    {
		UnitsAudioHelper.PlayClip(unitCode, _transform.position, SoundType.expl);
        mySKM.HideRing();
        ResetBuildState();
        mc.OnUnitDie();
        base.StartDie();
    }

    public override void SetSelected(bool _isSelected)
    {
        this.isSelected = _isSelected;
        ClearPath();
        StopMove();
    }

    protected override void Update()
    {
        base.Update();
        // Example: a cast at 10.0 with buildMineTime 3 places the mine on the first frame after
        // 13.0.
        if (buildTime != -1)
        {
            float curTime = Time.time - buildTime;

            if (curTime > EtceteraValue.buildMineTime)
            {
                MineManager.Inst.CreateMine(DataUtil.GetVisableZ(buildPos.position), Quaternion.identity, true);
                ResetBuildState();
                StartIdle();
            }
        }
    }

    void ResetBuildState()
    {
        buildTime = -1;
        mySKM.IsCasting = false;
    }

    public override void CastSkill(string name)
    {
        buildTime = Time.time;
        mySKM.IsCasting = true;
        mySKM.SetColor(new Color(1, 1, 1, 0.2f));
        EndMove();
        _anim.Stop();
    }
}
