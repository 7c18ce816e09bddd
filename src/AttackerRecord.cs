/**
 * "攻击者"记录
 * 
 */
public class AttackerRecord
{

    public float atk;
    public AttackerInfo2D attacker;
    /// <summary>
    /// Set by Record. The constructor leaves it null.
    /// </summary>
    public string attackerCode;

    public AttackerRecord()
    {
        this.atk = 0.0f;
        this.attacker = null;
        this.attackerCode = null;
    }

    /// <summary>
    /// Replaces only the code; atk and attacker keep their values.
    /// </summary>
    public void Record(string _attackerCode)
    {
        this.attackerCode = _attackerCode;
    }
}
