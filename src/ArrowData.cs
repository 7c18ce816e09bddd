/*
 * Holds one arrow's start and end points, its ArrowType, an optional attack range and a merge
 * flag, with Direc giving the vector from start to end. The three-argument constructor leaves
 * attackRange at 0.
 */
using UnityEngine;

public class ArrowData
{
    public Vector3 startPoint;

    public Vector3 endPoint;
    public float attackRange;

    public ArrowType arrowType;

    /// <summary>
    /// 数据是否用于合并方法
    /// </summary>
    public bool isMerged;
    public Vector3 Direc { get { return endPoint - startPoint; } }

    public ArrowData(Vector3 _st, Vector3 _en, ArrowType _arrowType)
    {
        isMerged = false;
        this.startPoint = _st;
        this.endPoint = _en;
        this.arrowType = _arrowType;
    }

    public ArrowData(Vector3 _st, Vector3 _en, ArrowType _arrowType, float _attackRange)
    {
        isMerged = false;
        this.startPoint = _st;
        this.endPoint = _en;
        this.arrowType = _arrowType;
        this.attackRange = _attackRange;
    }
}
