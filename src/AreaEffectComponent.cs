/*
 * Applies an effect to same-side units inside a rectangle around the owner. Init binds the owner
 * and resets state, and Update runs a scan every half second while the owner lives. The scan calls
 * the OnUnitInArea or OnUnitOutArea hook for each listed unit whose category is in
 * availableCategory. Subclasses fill availableCategory after base Init, override the two hooks,
 * and use nearUnits to remember which units they affected.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 单位区域效果管理基类
/// </summary>
public class AreaEffectComponent : MonoBehaviour {

    protected const float detectedInterval = 0.5f;
    protected const float sqrtRange = 90000.0f;
    /// <summary>
    /// Scales the vertical half-extent: with the default range of 250 a unit counts as inside when
    /// |dx| &lt; 250 and |dy| &lt; 150.
    /// </summary>
    private const float heightMu = 0.6f;

	protected bool isA;
	protected string unitCode;
	protected BasicUnit owner;
	protected float lastDetectedTime;
	protected Transform _transform;
    protected List<BasicUnit> nearUnits = new List<BasicUnit>();//for power up
    protected List<ArmyCategory> availableCategory = new List<ArmyCategory>();//available category, fliter other category
    protected float range = 250;// skill range
    protected bool isAlive = true;//owner alive state
    
    /// <summary>
    /// container方式初始化
    /// </summary>
    /// <param name="_owner">持有该AreaEffectComponent的单位</param>
	public virtual void Init(BasicUnit _owner)
	{
		owner = _owner;
		unitCode = owner.UnitCode;
		isAlive = true;
		isA = owner.IsA;
		// Cleared here, so subclasses must add their categories after calling base.Init or the
		// scan ignores every unit.
		availableCategory.Clear();
		lastDetectedTime = Time.time;
		_transform = transform;
		nearUnits.Clear();
	}

    /// <summary>
    /// 拥有者死亡时调用
    /// </summary>
	public virtual void OnUnitDie()
    {
        isAlive = false;
    }

    /// <summary>
    /// 设置技能范围
    /// </summary>
    /// <param name="range"></param>
    public void SetRange(float range)
    {
        this.range = range;
    }
	
    /// <summary>
    /// 进入技能区域回调
    /// </summary>
    /// <param name="_bu"></param>
	protected virtual void OnUnitInArea(BasicUnit _bu)
	{
	}

    /// <summary>
    /// 离开区域时回调
    /// </summary>
    /// <param name="_bu"></param>
	protected virtual void OnUnitOutArea(BasicUnit _bu)
	{
	}

    /// <summary>
    /// 察觉附近单位
    /// </summary>
	private void DetectFriend ()
	{
		// Scans the owner's own side, chosen by isA.
		List<BasicUnit> list = isA?UnitManager2D.Instance.UnitListA:UnitManager2D.Instance.UnitListB;
		BasicUnit bu = null;
		for(int i = 0;i < list.Count;i ++)
		{
			bu = list[i];
			if(bu == owner)
            {
                continue;
            }
			if(bu != null && IsAvailable(bu.Category))
			{
                Vector3 jj = _transform.position - bu.transform.position;
                // OnUnitOutArea runs on every scan for each matching unit outside the box, not
                // only for units that were inside before, so overrides must tolerate repeated
                // calls.
                if (Mathf.Abs(jj.x) < range && Mathf.Abs(jj.y) < range * heightMu) { OnUnitInArea(bu);}
                else { OnUnitOutArea(bu); }
			}
            else if (bu == null && nearUnits.Contains(bu))
            {
                nearUnits.Remove(bu);
            }
		}
	}

    /// <summary>
    /// 某个类型是否可用
    /// </summary>
    /// <param name="_cat"></param>
    /// <returns></returns>
	protected bool IsAvailable(ArmyCategory _cat)
	{
        return availableCategory.Contains(_cat);
	}
	
    /// <summary>
    /// 定时察觉附近单位
    /// </summary>
	protected void Update ()
	{
		// After OnUnitDie, scans stop until Init sets isAlive again.
		if (isAlive && Time.time - lastDetectedTime > detectedInterval)
		{
			DetectFriend();
			lastDetectedTime = Time.time;
		}
	}

    /// <summary>
    /// 编辑器中显示技能范围方便调试
    /// </summary>
    private void OnDrawGizmos()
    {
        // Draws the same box DetectFriend tests: full width 2 * range, full height 2 * range *
        // heightMu.
        Gizmos.DrawWireCube(transform.position, new Vector3(2.0f * range, 2.0f * range * heightMu, 1.0f));

    }
}
