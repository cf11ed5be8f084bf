// Stand-in for UnityEngine.Debug (engine stand-in): writes to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static bool echo = true;
		[ThreadStatic] static bool s_inHandler;

		internal static void write(LogType type, string message, string stackTrace)
		{
			if (echo) Console.WriteLine((type == LogType.Log ? message : type + ": " + message) + (type == LogType.Exception ? "\n" + stackTrace : ""));
			if (s_inHandler) return;
			s_inHandler = true;
			try { Application.raiseLog(message, stackTrace, type); }
			finally { s_inHandler = false; }
		}
		static string trace() { return new System.Diagnostics.StackTrace(2, true).ToString(); }
		static string str(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { write(LogType.Log, str(message), trace()); }
		/// <summary>
		/// The context is ignored here. Unity hands it to the log handler, so the editor can select
		/// that object.
		/// </summary>
		public static void Log(object message, Object context) { write(LogType.Log, str(message), trace()); }
		public static void LogWarning(object message) { write(LogType.Warning, str(message), trace()); }
		public static void LogWarning(object message, Object context) { write(LogType.Warning, str(message), trace()); }
		public static void LogError(object message) { write(LogType.Error, str(message), trace()); }
		public static void LogError(object message, Object context) { write(LogType.Error, str(message), trace()); }
		public static void LogException(Exception exception) { write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogFormat(string format, params object[] args) { write(LogType.Log, string.Format(format, args), trace()); }
		/// <summary>
		/// Does nothing here, while Unity pauses the editor.
		/// </summary>
		public static void Break() { }
	}
}
