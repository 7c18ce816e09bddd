/*
 * Data types for a small test runner: a test exception, a message holding a filtered stack trace,
 * per-method results counting assertions, and per-suite result lists.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;

[Serializable]
public class UnityTestException : Exception {
}

[Serializable]
public class TestMessage
{
	public string message;
	public string trace;
	public Exception exception;
	public TestMessage(string m, StackTrace t, Exception e)
	{
		message = m;
		if (t != null)
		{
			trace = FilterStackTrace(t);
		}
		exception = e;
		// setup stack trace
		if (t != null)
		{
			FilterStackTrace(t);
		}
	}
	
	static string _AssetDirectory = string.Empty;
	
	string AssetDirectory 
	{
		get
		{
			// Computed once and shared by all messages: the path of this source file cut just
			// after the eight characters of /Assets/.
			if (_AssetDirectory == string.Empty)
			{
				string file = new StackTrace(true).GetFrame(0).GetFileName();
				int index = file.IndexOf("/Assets/");
				_AssetDirectory = file.Substring(0, index+8);
			}
			return _AssetDirectory;
		}
	}
	
	string FilterStackTrace(StackTrace t)
	{
		StackFrame [] frames = t.GetFrames();
		StringBuilder sb = new StringBuilder();
		foreach (StackFrame frame in frames)
		{
			try
			{
				string file = frame.GetFileName();
				// Frames from this test framework file are dropped so the trace starts at the test
				// code; a frame with no file name throws here and is skipped by the catch.
				if (file.EndsWith("UnityTest.cs"))
					continue;
				// Paths become relative to the Assets folder and System. is removed from method
				// signatures to keep lines short.
				file = file.Replace(AssetDirectory, string.Empty);
				sb.Append("\tat ")
					.Append(frame.GetMethod().ToString().Replace("System.", string.Empty))
					.Append(" in ")
					.Append(file)
					.Append(":line ")
					.Append(frame.GetFileLineNumber())
					.Append("\n");
			}
			catch (System.NullReferenceException)
			{
				// stack frames without requisite data can be safely ignored
			}
		}
		return sb.ToString();
	}
}

[Serializable]
public class TestResult {
	public Type suite;
	public MethodInfo method;
	public ArrayList messages;
	public bool isRunning;
	public int assertions = 0;
	public int assertionsFailed = 0;

	public TestResult(Type s, MethodInfo m, ArrayList msgs)
	{
		suite = s;
		method = m;
		messages = msgs;
		isRunning = true;
	}

	public bool IsRunning { get { return isRunning; } }
	/// <summary>
	/// A test passes when no assertion has failed, even if none ran.
	/// </summary>
	public bool Passed { get { return assertionsFailed == 0; } }

	public void Done() 
	{ 
		isRunning = false;
	}		
}

[Serializable]
public class SuiteResults {
	public Type suite;
	public string variant;
	public ArrayList results;
	
	public SuiteResults(Type t, string v, ArrayList r)
	{
		suite = t;
		variant = v;
		results = r;
	}
}
