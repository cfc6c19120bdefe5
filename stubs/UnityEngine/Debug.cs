// Stand-in for Unity's Debug: logs go to standard output, one line each, and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub; Unity returns false in release builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		/// <summary>
		/// The context object is ignored here, while Unity uses it to highlight that object in the
		/// Editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), ""); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) return;
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
		}
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", ""); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message), ""); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			string line = prefix + message;
			if (type == LogType.Exception && stackTrace.Length > 0)
			{
				string first = stackTrace.Split('\n')[0].Trim();
				line += " (" + first + ")";
			}
			Console.Out.WriteLine(line);
			Application.RaiseLog(message, stackTrace, type);
		}
	}
}
