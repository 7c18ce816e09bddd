using UnityEngine;
using System.Text.RegularExpressions;

public class _Tech 
{
    public TechnologyType techType;
    public int _maxLevel;
    public int[] _unlockLevel;
    public Cost[] _price;

    public int _value = 5;

    public _Tech() {}

    public Cost GetCost(int _techLevel ){
        // Clamps the index to the last level, so asking for a level at or past the cap returns the
        // top price. With _maxLevel 3, levels 2, 3 and 7 all read _price[2].
        return _price[Mathf.Min(_maxLevel-1,_techLevel)];
    }

   
    public void ParseLevelData(string _unlockLevelStr,string _priceStr){
        //1.Parse unlock level
        string[] unlockStrArr = _unlockLevelStr.Split(new char[]{'|'});
        // The unlock list decides the level count and overwrites any _maxLevel set before this
        // call. "1|5|10" gives three levels.
        _maxLevel = unlockStrArr.Length;
        _unlockLevel = new int[_maxLevel];
        _price =  new Cost[_maxLevel];

        for(int i = 0;i < _maxLevel;i++){
            _unlockLevel[i] = int.Parse( unlockStrArr[i]);
        }

        //2.Parse Price
        string[] priceStrArr = _priceStr.Split(new char[]{'|'});
        // Strips everything but digits, so "Z300" becomes "300". The cost type must be read before
        // this step, because the marker letter is removed here.
        Regex regex = new Regex(@"\D+"); //Match non-digit characters
        for(int i = 0;i < _maxLevel;i++){
            if( i < priceStrArr.Length ){
                CostType costType = priceStrArr[i].Contains("Z") ? CostType.GOLD: CostType.SILVER;
                priceStrArr[i] = regex.Replace(priceStrArr[i],string.Empty);

                int costNum = 0;
                // A price with no digits left parses as 0 and is not reported as an error.
                int.TryParse(priceStrArr[i],out costNum );

                _price[i] = new Cost(costType,costNum);
            }else{
                // When there are fewer prices than unlock levels, the last price repeats for the
                // remaining levels. This throws if the price string is shorter at index 0, which
                // Split never produces.
                _price[i] = _price[i-1];
            }
        }
    }

    /// <summary>
    /// Get the unlock unit Level,when will upgrade tech to _wantLevel.
    /// unlock because ,when unit attach to this level,the tech upgrade will take effect.
    /// </summary>
    /// <returns>unit level.</returns>
    /// <param name="_wantLevel">_want level.</param>
    public int GetUnlockLevel(int _wantLevel){
        // Tech levels are 1-based here. A level past the table means the unit can never reach it.
        // A _wantLevel of 0 or less indexes out of range.
        if (_wantLevel > _unlockLevel.Length) {
            return int.MaxValue;
        }

        return _unlockLevel [_wantLevel-1];
    }

    /// <summary>
    /// Gets the adapt max tech level.
    /// suitable tech level, some units do not have permission to unlock the level of technology.
    /// </summary>
    /// <returns>The adapt max tech level.</returns>
    /// <param name="_unitLevel">_unit level.</param>
    public int GetAdaptMaxTechLevel(int _unitLevel){
        // Counts only the leading run of reachable levels and stops at the first one that is too
        // high, so the unlock levels are expected to rise.
        int result = 0;
        for (int i = 0; i < _unlockLevel.Length; i++) {
            if (_unlockLevel [i] <= _unitLevel) {
                result++;
            } else {
                break;
            }
        }

        return result;
    }

}
