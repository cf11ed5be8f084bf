// Stand-in for UnityEngine.Application (engine stand-in): paths set by Host, LoadLevel* handed to Host.onLoadLevel at the end of the frame, Quit, logMessageReceived, CaptureScreenshot (a blank image).
using System;
using System.IO;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void raiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		internal static string s_dataPath = Directory.GetCurrentDirectory();
		internal static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "CyriTec-persistent");
		internal static string s_loadedLevelName = "";

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static string dataPath { get { return s_dataPath; } }
		public static string persistentDataPath { get { return s_persistentDataPath; } }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static int loadedLevel { get { return Host.levelNames.IndexOf(s_loadedLevelName); } }
		static string levelName(int index) { return index >= 0 && index < Host.levelNames.Count ? Host.levelNames[index] : index.ToString(); }

		public static void LoadLevel(string name) { Host.requestLoad(name, false); }
		public static void LoadLevel(int index) { LoadLevel(levelName(index)); }
		public static void LoadLevelAdditive(string name) { Host.requestLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Host.requestLoad(name, true); }

		public static void Quit() { Host.quit(); }
		// Nothing is rendered: the file holds a blank image of the screen's size (times superSize), beside the game's data
		// folder as a desktop build writes it.
		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			int factor = Math.Max(superSize, 1);
			File.WriteAllBytes(Path.Combine(Path.Combine(s_dataPath, ".."), filename), new Texture2D(Screen.width * factor, Screen.height * factor).EncodeToPNG());
		}
	}
}
