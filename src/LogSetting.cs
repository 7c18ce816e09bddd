/*
 * Logging preferences asset. Both arrays hold five entries each, which default to enabled and red.
 */
using UnityEngine;


public class LogSetting : ScriptableObject 
{
    public bool enableLog = true;  
	
	public bool[] enabledLogType = {true, true, true, true, true};
	public Color[] logColor = {Color.red, Color.red, Color.red, Color.red, Color.red};
	
	public LogOption logOption = LogOption.RichHtml;
}
