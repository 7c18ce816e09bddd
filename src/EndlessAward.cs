/// <summary>
/// Pairs a silver count with a cmdExp value; as a struct it is copied on assignment.
/// </summary>
public struct EndlessAward
{
    public int silver;
    public int cmdExp;
}
