/// <summary>
/// Pairs a wave number with an award value; both fields default to zero when unset.
/// </summary>
public struct EndlessStageItem
{
    public int wave;
    public int awardValue;
}
