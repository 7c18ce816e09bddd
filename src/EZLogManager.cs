/*
 * Copies Unity log messages into an HTML file. Enabling the component registers HandleLog as
 * Unity's log callback and starts a new file with a row of type-filter buttons. Each later message
 * reopens that file in append mode and adds one paragraph plus its stack trace, both tagged with a
 * running counter. Disabling removes the callback and clears the shared active flag.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Text;
using System.IO;

using StackTrace = System.Diagnostics.StackTrace;
using StackFrame = System.Diagnostics.StackFrame;
using Debug = UnityEngine.Debug;


public class EZLogManager : MonoBehaviour
{
 	
	public string logFileName;
	
	public LogSetting setting;
	/// <summary>
	/// Static, so Active reads and writes one flag shared by every instance.
	/// </summary>
	protected static bool _active = false;
	
	private int stackIndex;

    /// <summary>
    /// Cleared in OnDestroy so that Instance searches the scene again instead of returning a
    /// destroyed object.
    /// </summary>
    private static EZLogManager _instance;
    
    public bool Active
	{
		get{ return _active; }
		set{ _active = value; }
	}
    
    public static EZLogManager Instance
    {
      get 
	  {
		if(_instance == null) 
		{
			_instance = (EZLogManager)FindObjectOfType(typeof(EZLogManager));
      
			if(_instance == null) 
			{
				Debug.LogError("An instance of " + typeof(EZLogManager) + 
				" is needed in the scene, but there is none.");
			}
		}
	  
        return _instance;
      }
    }
	
	
	void Start () 
	{	
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
    void OnEnable()
    {		
		Application.RegisterLogCallback(HandleLog);
		
		InitHeader();
    }
	
	void OnDisable()
	{
		Application.RegisterLogCallback(null);
		
		_active = false;
	}
	
	void HandleLog (string logString, string stackTrace, LogType type) 
	{
	    stackIndex++;
		
		// The file is opened and closed for each message, so every entry is on disk before the
		// next one arrives.
		StreamWriter writer = new StreamWriter(new FileStream (logFileName, FileMode.Append, FileAccess.Write));
		
		StringBuilder messageBuilder = new StringBuilder(); // used mainly for formatting.
		// {0} is the counter, giving ids such as p3 and trace3. {3} is the log type, used as the
		// CSS class that matches a header button. {4} is the number of seconds since startup.
		messageBuilder.Append("<p id='p{0}' class='{3}'><a onclick='toggle('trace{0}')'>STACK</a>{1}<span class='time'>{4}</span></p> <pre id=trace{0}>{2}</pre>");
		
		writer.WriteLine( string.Format(messageBuilder.ToString(), stackIndex, logString, stackTrace, type, Time.realtimeSinceStartup ) );
		
		writer.Close();
	}
	
	
	void InitHeader()
	{
		_active = true;
		
		// The counter is incremented before use, so ids start at 1 in each file.
		stackIndex = 0;
		
	   	logFileName = "log_" + System.DateTime.Now.ToString("(yyyy-MM-dd-HH-ss)") + ".html";
		// FileMode.Create truncates any existing file with this name.
		StreamWriter writer = new StreamWriter(new FileStream (logFileName, FileMode.Create, FileAccess.Write));

		writer.WriteLine("<script src='//ajax.googleapis.com/ajax/libs/jquery/1.8.3/jquery.min.js'></script>");
		writer.WriteLine("<div class='Header'><input type='button' value='Error' class='Error Button' onclick='hide_class('Error')'/><input type='button' value='Assert' class='Assert Button' onclick='hide_class('Assert')'/><input type='button' value='Warning' class='Warning Button' onclick='hide_class('Warning')'/><input type='button' value='Log' class='Log Button' onclick='hide_class('Log')'/><input type='button' value='Exception' class='Exception Button' onclick='hide_class('Exception')'/></div>");
		
		writer.WriteLine ("Log File");
		writer.WriteLine ("Log started at " + System.DateTime.Now.ToString() + "</span>");
		writer.Close();
	}
		
	string GetSystemInformation()
	{
		return Application.platform.ToString();
	}
}
