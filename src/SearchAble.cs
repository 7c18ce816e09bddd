/// <summary>
/// Contract for objects that report whether a search is needed and return a BasicUnit target.
/// </summary>
public interface SearchAble
{
    bool IsNeedSearch();
    BasicUnit SearchTarget();
}
