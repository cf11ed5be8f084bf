// Stand-in for Steamworks.NET (Steam store and sign-in service): Steam counts as running with one
// local user (id, name and friends from STEAM_USER_ID / STEAM_USER_NAME / STEAM_USER_FRIENDS); results of API calls are queued
// and delivered to Callback<T>/CallResult<T> by SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks {
	public static class SteamAPI {
		internal static readonly List<Action<ulong, object>> listeners = new List<Action<ulong, object>>();
		static readonly List<KeyValuePair<ulong, object>> _queue = new List<KeyValuePair<ulong, object>>();
		static ulong _lastCall;

		public static bool IsSteamRunning() { return true; }
		// A new process: the callbacks and results of the one before are gone.
		public static bool Init() {
			reset();
			return true;
		}
		public static void Shutdown() { }

		public static void RunCallbacks() {
			KeyValuePair<ulong, object>[] due = _queue.ToArray();
			_queue.Clear();
			foreach (KeyValuePair<ulong, object> item in due) {
				foreach (Action<ulong, object> listener in listeners.ToArray()) {
					listener(item.Key, item.Value);
				}
			}
		}

		internal static SteamAPICall_t queueResult(object result) {
			_queue.Add(new KeyValuePair<ulong, object>(++_lastCall, result));
			return new SteamAPICall_t { m_SteamAPICall = _lastCall };
		}

		internal static void queueCallback(object callback) {
			_queue.Add(new KeyValuePair<ulong, object>(0, callback));
		}

		internal static void reset() {
			listeners.Clear();
			_queue.Clear();
		}
	}

	public class Callback<T> {
		public delegate void DispatchDelegate(T param);
		DispatchDelegate _func;

		public static Callback<T> Create(DispatchDelegate func) {
			Callback<T> callback = new Callback<T> { _func = func };
			SteamAPI.listeners.Add(callback.deliver);
			return callback;
		}

		void deliver(ulong call, object result) {
			if (call == 0 && result is T) {
				_func((T)result);
			}
		}
	}

	public class CallResult<T> {
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);
		APIDispatchDelegate _func;
		ulong _call;

		public static CallResult<T> Create(APIDispatchDelegate func) {
			CallResult<T> callResult = new CallResult<T> { _func = func };
			SteamAPI.listeners.Add(callResult.deliver);
			return callResult;
		}

		public void Set(SteamAPICall_t call) { _call = call.m_SteamAPICall; }
		public bool IsActive() { return _call != 0; }
		public void Cancel() { _call = 0; }

		void deliver(ulong call, object result) {
			if (call != 0 && call == _call && result is T) {
				_call = 0;
				_func((T)result, false);
			}
		}
	}

	public static class SteamClient {
		static SteamAPIWarningMessageHook_t _warningHook;

		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t hook) { _warningHook = hook; }
	}

	public static class SteamUser {
		public static CSteamID GetSteamID() {
			ulong id;
			return new CSteamID(ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out id) ? id : 76561190000000100UL);
		}
	}

	public static class SteamFriends {
		public static string GetPersonaName() {
			string name = Environment.GetEnvironmentVariable("STEAM_USER_NAME");
			return string.IsNullOrEmpty(name) ? "Player" : name;
		}

		public static string GetFriendPersonaName(CSteamID id) {
			return id == SteamUser.GetSteamID() ? GetPersonaName() : "[unknown]";
		}

		// The user's friends: the ids in STEAM_USER_FRIENDS, separated by commas (none by default).
		static string[] friends() {
			return (Environment.GetEnvironmentVariable("STEAM_USER_FRIENDS") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public static int GetFriendCount(EFriendFlags flags) { return friends().Length; }

		public static CSteamID GetFriendByIndex(int index, EFriendFlags flags) {
			string[] ids = friends();
			return index >= 0 && index < ids.Length ? new CSteamID(ulong.Parse(ids[index])) : CSteamID.Nil;
		}
		public static void ActivateGameOverlayInviteDialog(CSteamID lobby) { }
	}

	public static class SteamApps {
		internal static readonly HashSet<uint> owned = new HashSet<uint>();

		public static bool BIsSubscribedApp(AppId_t app) { return owned.Contains(app.m_AppId); }

		public static string GetCurrentGameLanguage() {
			string language = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
			return string.IsNullOrEmpty(language) ? "english" : language;
		}
	}

	// Steam's server clock: the wall clock when the process first asks, then advanced by the host's real time
	// (UnityEngine.Time.realtimeSinceStartup), which goes on across the game's restarts in the process.
	public static class SteamUtils {
		static readonly long s_start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		static double s_before, s_last;

		public static uint GetServerRealTime() {
			double now = UnityEngine.Time.realtimeSinceStartup;
			if (now < s_last) {
				s_before += s_last;
			}
			s_last = now;
			return (uint)(s_start + s_before + now);
		}
	}

	public static class SteamUGC {
		public static uint GetNumSubscribedItems() { return 0; }
		public static uint GetSubscribedItems(PublishedFileId_t[] ids, uint max) { return 0; }

		public static bool GetItemDownloadInfo(PublishedFileId_t id, out ulong downloaded, out ulong total) {
			downloaded = total = 0;
			return false;
		}

		public static bool GetItemInstallInfo(PublishedFileId_t id, out ulong sizeOnDisk, out string folder, uint folderSize, out uint timeStamp) {
			sizeOnDisk = 0;
			folder = null;
			timeStamp = 0;
			return false;
		}
	}
}
