/*
 * Static helpers for data encoding, formatting and level math. Data files under Resources are read
 * by unzipping, then reversing an XOR scheme keyed by MD5 hex digests, using a file key that
 * GetFileK loads once from a Keys asset. Encryption interleaves a random key byte with each text
 * byte, passes the whole buffer through PassportKey and Base64 encodes it; decryption undoes these
 * steps in reverse order. The other helpers cover hex URL encoding, time and rank strings,
 * '&'-joined lists and UI hiding.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using System;
using System.Text;

public class Util
{
	static string fileK = null;
	/// <summary>
	/// When true, GetRecourceText reads from Data/Mapping and unzips and decrypts the text;
	/// otherwise it reads plain text from Data/Other.
	/// </summary>
	static readonly bool MAPPING = true;
	public static string GetFileK()
	{
		// The Keys asset is loaded only on the first call; later calls return the cached value.
		if (fileK == null)
		{
			Keys keys = Resources.Load("Data/Keys") as Keys;
			fileK = keys.fileKey;
		}

		return fileK;
	}
    
    public static byte[] StrToByteAry(string str)
    {
        return UTF8Encoding.UTF8.GetBytes(str);
    }
    
    public static byte Xor(byte a, byte b)
    {
        return Convert.ToByte(a ^ b);
    }
    
    public static string PassportEncrypt(string txt, string key)
    {
        byte[] b = new byte[1];
        RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        rng.GetBytes(b);
        // One random byte (0 to 255) is hashed, so each call uses one of 256 different
        // 32-character hex key streams.
        int ckey_length = Convert.ToInt32(b[0]);
        string randomKey = Md5(ckey_length.ToString());

        byte[] btxt = StrToByteAry(txt);
        byte[] cryptkey = StrToByteAry(randomKey);
        int cryptkey_i = 0;
        int qq = 0;
        int cryptkey_length = cryptkey.Length;
        int tlength = btxt.Length;
        // The output is twice the input length because each text byte becomes a key byte followed
        // by the text byte XORed with it. For the text "ab", the layout is k0, a^k0, k1, b^k1.
        byte[] result = new byte[2 * tlength];
        int cryptkey_count = tlength;

        // 使用随机密钥对原文流进行异或操作，变形数据流
        for (int i = 0; i < cryptkey_count; i++)
        {
            // Wraps the key index back to 0 after 32 bytes, the length of the hex digest.
            cryptkey_i = cryptkey_i == cryptkey_length ? 0 : cryptkey_i;
            result[qq++] = cryptkey[cryptkey_i];
            result[qq++] = Xor(btxt[i], cryptkey[cryptkey_i++]);
        }

        // The interleaved buffer is XORed again with the caller's key stream before Base64
        // encoding.
        return Convert.ToBase64String(PassportKey(result, key));
    }



    public static string PassportDecrypt(string txt, string key)
    {
		try{
	        byte[] btxt = Convert.FromBase64String(txt);

	        byte[] result = PassportKey(btxt, key);

	        // Only the first half of this buffer is filled; the trailing zero bytes decode to NUL
	        // characters, which are stripped below.
	        byte[] res = new byte[result.Length];
	        int pos = 0;
	        // After the caller's key layer is removed, each pair (k, c) yields c XOR k, which is
	        // the original text byte. The extra i = i + 1 makes the loop step through the buffer
	        // two bytes at a time.
	        for (int i = 0; i < result.Length; i++)
	        {
	            res[pos] = Xor(result[i], result[i + 1]);
	            i = i + 1;
	            pos++;
	        }

	        string ret = Encoding.UTF8.GetString(res);

	        if (ret.Contains(Convert.ToChar(0).ToString()))
	        {
	            ret = ret.Replace(Convert.ToChar(0).ToString(), string.Empty);
	        }

	        return ret;
		}
		catch(FormatException)
		{
			Debug.LogError("Decrtpt message from server Error! " + txt);
			return "ErrorInServer";
		}
    }
    
    /// <summary>
    /// XORs each byte with the UTF-8 bytes of the key's MD5 hex digest, cycling every 32 bytes.
    /// Applying it twice with the same key restores the input, which is how decryption removes the
    /// outer layer that encryption added.
    /// </summary>
    public static byte[] PassportKey(byte[] btxt, string key)
    {
        key = Md5(key);
        byte[] cryptkey = StrToByteAry(key);
        int cryptkey_i = 0;
        int cryptkey_length = cryptkey.Length;
        int tlength = btxt.Length;
        byte[] result = new byte[tlength];

        for (int i = 0; i < tlength; i++)
        {
            cryptkey_i = cryptkey_i == cryptkey_length ? 0 : cryptkey_i;
            result[i] = Xor(btxt[i], cryptkey[cryptkey_i++]);
        }
        return result;
    }

	/// <summary>
	/// Percent-encodes every UTF-8 byte, letters and digits included: "A " becomes "%41%20". Null
	/// or empty input gives an empty string.
	/// </summary>
	public static string UrlEncode(string input)
	{
		if(input == null || string.Empty.Equals(input))
		{
			return string.Empty;
		}
		
		System.Text.StringBuilder textBuilder = new System.Text.StringBuilder();
		byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(input);
		
		for(int i = 0; i < textBytes.Length; i++)
		{	
			textBuilder.Append("%" + Convert.ToString(textBytes[i], 16).PadLeft(2, '0'));
		}
		
		return textBuilder.ToString();
	}


    /// <summary>
    /// Hides all the UI elements under the specified object.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="ifShouldHide">whether it should be hidden.</param>
    public static void HideUIElement(AutoSpriteBase obj, bool ifShouldHide)
    {
        AutoSpriteBase[] autoArray = obj.GetComponentsInChildren<AutoSpriteBase>();
        for (int i = 0; i < autoArray.Length; i++)
        {
            autoArray[i].Hide(ifShouldHide);
        }

        SpriteText[] textArray = obj.GetComponentsInChildren<SpriteText>();
        for (int i = 0; i < textArray.Length; i++)
        {
            textArray[i].Hide(ifShouldHide);
        }
    }

    public static string Md5(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = string.Empty;
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two hex digits, so the 16-byte hash always gives 32 characters.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
    


    /// <summary>
    /// Only 1, 2 and 3 get special suffixes; every other value, including 0 and negative numbers,
    /// gets "th".
    /// </summary>
    public static string GetCampName(int intVal)
    {
        if (intVal == 1)
        {
            return "1st";
        }
        else if (intVal == 2)
        {
            return "2nd";
        }
        else if (intVal == 3)
        {
            return "3rd";
        }
        else
        {
            return intVal + "th";
        }
    }
    
    public static string GetTimeStr(float time)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // Hours have no cap and fractions are dropped: 3725.9 seconds gives 01:02:05.
        int hour = Mathf.FloorToInt(time / 3600);
        time = time % 3600;

        int min = Mathf.FloorToInt(time / 60);
        int second = Mathf.FloorToInt(time % 60);

        if (hour < 10)
        {
            builder.Append("0");
        }

        builder.Append(hour);
        builder.Append(":");

        if (min < 10)
        {
            builder.Append("0");
        }

        builder.Append(min);
        builder.Append(":");

        if (second < 10)
        {
            builder.Append("0");
        }

        builder.Append(second);

        return builder.ToString();
    }
    
    public static string GetTimeStrWithoutHours(float _time)
    {
        int minute = 0;
        int second = 0;

        // Rounds to whole seconds before splitting, and there is no hour part: 125.6 gives 02:06,
        // and 3700 gives 61:40.
        int integrate = Mathf.RoundToInt(_time);

        minute = (int)(integrate / 60);
        second = (int)(integrate % 60);

        string result = minute < 10 ? "0" + minute : "" + minute;
        result += ":";
        result += second < 10 ? "0" + second : "" + second;
        return result;
    }

    public static void GC()
    {
		Resources.UnloadUnusedAssets();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }
    
    public static string GetCurTimestamp()
    {
        DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Round-tripping through a string drops the sub-second part, and removing seven digits
        // from the tick count divides by 10,000,000 ticks per second, which leaves whole seconds
        // since the local-time epoch.
        DateTime nowtimestamp = DateTime.Parse(DateTime.Now.ToString());
        Debug.Log(nowtimestamp.ToString());
        TimeSpan ts = nowtimestamp.Subtract(start);
        
        string str = ts.Ticks.ToString();
        Debug.Log(str);
        
        str = str.Substring(0, str.Length - 7);
        return str;
    }
    
    /// <summary>
    /// Joins the items with '&amp;' and no trailing separator: [1, 2, 3] gives "1&amp;2&amp;3", and
    /// an empty list gives an empty string.
    /// </summary>
    public static string TransArrayToServerString<T>(IList<T> coll)
    {
        StringBuilder builder = new StringBuilder();
        int j = coll.Count;
        
        for (int i = 0; i < j; i++)
        {
            builder.Append(coll[i]);
            
            if (i < j - 1)
            {
                builder.Append("&");
            }
        }
        
        return builder.ToString();
    }
    
    /// <summary>
    /// Reverses TransArrayToServerString for ints. int.Parse throws on any part that is not a
    /// number, including the single empty part produced by an empty string.
    /// </summary>
    public static int[] TransServerStringToIntArray(string serverFormatVal)
    {
        string[] strArray = serverFormatVal.Split('&');
        int[] intArray = new int[strArray.Length];
        
        for (int i = 0; i < strArray.Length; i++)
        {
            intArray[i] = int.Parse(strArray[i]);
        }
        
        return intArray;
    }
    
    public static Vector3 TransHorizonal(Vector3 fromPos, float targetX)
    {
        fromPos.x = targetX;
        return fromPos;
    }
    
    /// <summary>
    /// Gives progress within the current level: total exp minus the level's minimum total, divided
    /// by that level's level-up exp. For example, with a minimum of 100 and a requirement of 50,
    /// exp 125 gives 0.5.
    /// </summary>
    public static float GetLevelProgress(float exp)
    {
        int level = DataUtil.GetCmdLevel((int)exp);
        int baseExp = DataUtil.GetCmdMinTotalExp(level);
        int increExp = (int)exp - baseExp;
        
        return (float)increExp / (float)DataUtil.GetCmdLevelUpExp(level);
    }
    
    public static int GetLevelUpExp(int level)
    {
        return DataUtil.GetCmdLevelUpExp(level);
    }
    
    public static int GetPlayerLevel(int exp)
    {
        return DataUtil.GetCmdLevel(exp);
    }


    public static string GetRecourceText(string _fileName)
    {		
        TextAsset textAsset = null;
        string toReturn = null;

        if(MAPPING)
        {
            textAsset = Resources.Load("Data/Mapping/" + _fileName) as TextAsset;
        }
        else
        {
            textAsset = Resources.Load("Data/Other/" + _fileName) as TextAsset;
        }

        // With MAPPING set, the text is unzipped and then decrypted, which is the reverse of
        // EncodeAndZip.
        toReturn = MAPPING ? UnzipAndDecode(textAsset.text, GetFileK()) : textAsset.text;

        // The asset is unloaded once its text has been copied into a string.
        Resources.UnloadAsset(textAsset);
        return toReturn;
    }
    
    public static string GetRecourceOriginalTextAtPath(string _pathName)
    {       
        TextAsset textAsset = null;
        string toReturn = null;
        textAsset = Resources.Load(_pathName) as TextAsset;
        toReturn = textAsset.text;
        
        Resources.UnloadAsset(textAsset);
        return toReturn;
    }
    
    public static string UnzipAndDecode(string _input, string _key)
    {
        _input = Zipper.UnzipString(_input);
        _input = PassportDecrypt(_input, _key);
        return _input;
    }
    
    public static string EncodeAndZip(string _input, string _key)
    {
        _input = PassportEncrypt(_input, _key);
        _input = Zipper.ZipString(_input);
        return _input;
    }
    
    public static void ShowActivityIndicator()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.InversedLarge);
        Handheld.StartActivityIndicator();
    }
}
