/// <summary>
/// 用于表示各种花费
/// </summary>
public class Cost
{
    #region field
    /// <summary>
    /// Kind of resource spent; only the constructors set it.
    /// </summary>
    private CostType costType;
    private int costVal;
    #endregion

    #region attr
    public CostType CostType
    {
        get { return costType; }
    }
	
    public int Value
    {
        get { return costVal; }
    }
    #endregion

    #region initlize
    public Cost(CostType costType, int costVal)
    {
        this.costType = costType;
        this.costVal = costVal;
    }

    /// <summary>
    /// Type-only form, so the amount is zero.
    /// </summary>
    public Cost(CostType costType)
    {
        this.costType = costType;
        this.costVal = 0;
    }
    #endregion

    #region other
    /// <summary>
    /// Debug text that gives the amount first, then the type.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[Cost] cost : " + costVal + "   costType: " + costType);
    }
    #endregion
}
