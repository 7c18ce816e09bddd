/*
 * Stores one unit's experience and capacity, keeping both only in the form EncodeNumber.encode
 * produces and decoding them on every read or update. The string constructor parses the same
 * "exp,capacity" text that ToString and FormatToString write, so a saved value reads back
 * unchanged.
 */
using UnityEngine;
using System.Text;

[System.Serializable]
public class ArmySaveData
{
    [SerializeField]
    private int _capacity;
    [SerializeField]
    private int _exp;

    /// <summary>
    /// Parses "exp,capacity"; for example "120,3" gives Exp 120 and Capacity 3. If the second field
    /// is missing or will not parse, capacity falls back to 1, but an error in the first field
    /// reaches the caller.
    /// </summary>
    public ArmySaveData(string data)
    {
        string[] array = data.Split(',');

        try
        {
            _capacity = EncodeNumber.encode(int.Parse(array[1]));
        }
        catch
        {
            Debug.Log("Index Out of ");
            _capacity = EncodeNumber.encode(1);
        }
        
        _exp = EncodeNumber.encode(int.Parse(array[0]));
    }

    public ArmySaveData(int __exp, int __capacity)
    {
        _capacity = EncodeNumber.encode(__capacity);
        _exp = EncodeNumber.encode(__exp);
    }

    #region  属性

    public int Capacity
    {
        get
        {
            return EncodeNumber.decode(_capacity);
        }
    }

    public int Exp
    {
        get
        {
            return EncodeNumber.decode(_exp);
        }
    }
    #endregion

    /// <summary>
    /// Decodes, adds and re-encodes; no bound is applied to the result.
    /// </summary>
    public void AddExp(int expAdd)
    {
        int exp = EncodeNumber.decode(_exp);
        exp += expAdd;

        _exp = EncodeNumber.encode(exp);
    }

    /// <summary>
    /// Returns the new capacity, already decoded.
    /// </summary>
    public int AddCapacity()
    {
        int capacity = EncodeNumber.decode(_capacity);
        capacity += 1;
        _capacity = EncodeNumber.encode(capacity);

        return capacity;
    }

    public void SetCapacity(int capacity)
    {
        _capacity = EncodeNumber.encode(capacity);
    }
    public override string ToString()
    {
        StringBuilder stb = new StringBuilder();
        stb.Append(Exp).Append(",").Append(Capacity);
        return stb.ToString();
    }

    public string FormatToString()
    {
        StringBuilder stb = new StringBuilder();
        stb.Append(Exp).Append(",").Append(Capacity);
        return stb.ToString();
    }
}
