// Stand-in for the Unity engine: Debug logging printed to standard output and passed to the log callback.
using System;

namespace UnityEngine {
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public sealed class Debug {
		public static void Log(object message) { Write(LogType.Log, message, ""); }
		/// <summary>
		/// Context is ignored; Unity links the message to it.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message, ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, ""); }
		public static void LogError(object message) { Write(LogType.Error, message, ""); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, ""); }
		public static void LogException(Exception e) {
			Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
		}

		internal static void Write(LogType type, object message, string stack) {
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "Log: " : type == LogType.Warning ? "Warning: " : "Error: ";
			Console.WriteLine(prefix + text);
			if (type == LogType.Exception && stack.Length > 0) {
				string[] lines = stack.Split('\n');
				for (int i = 0; i < lines.Length && i < 4; i++) {
					string line = lines[i].Trim();
					int at = line.LastIndexOf(" in ");
					int slash = line.LastIndexOfAny(new[] { '/', '\\' });
					if (at > 0 && slash > at) line = line.Substring(0, at + 4) + line.Substring(slash + 1);
					Console.WriteLine("  " + line);
				}
			}
			if (EngineHost.OnLog != null) EngineHost.OnLog(text, type);
			Application.LogCallback cb = Application.logCallback;
			if (cb != null && !inCallback) {
				inCallback = true;
				// Only exceptions get a stack trace here; Unity gives ordinary messages one too.
				try { cb(text, stack, type); } finally { inCallback = false; }
			}
		}
		static bool inCallback;
	}
}
