// Stand-in for Steamworks.NET (Steam store and sign-in service): stats, achievements and
// leaderboards of the local user, kept in process memory (achievements set, and those stored by StoreStats);
// results come through SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks {
	public static class SteamUserStats {
		class Board {
			public string name;
			public ELeaderboardSortMethod sort;
			public ELeaderboardDisplayType display;
			public readonly Dictionary<ulong, int> scores = new Dictionary<ulong, int>();
		}

		static readonly List<Board> _boards = new List<Board>();
		static readonly List<LeaderboardEntry_t[]> _downloads = new List<LeaderboardEntry_t[]>();
		static readonly Dictionary<string, object> _stats = new Dictionary<string, object>();
		static readonly HashSet<string> _achievements = new HashSet<string>();
		internal static readonly HashSet<string> stored = new HashSet<string>();

		/// <summary>
		/// Any name is accepted and true is returned here. Steam returns false for a stat or
		/// achievement that is not defined for the app, and GetAchievement does the same.
		/// </summary>
		public static bool SetStat(string name, int data) { _stats[name] = data; return true; }
		public static bool SetStat(string name, float data) { _stats[name] = data; return true; }
		public static bool SetAchievement(string name) { _achievements.Add(name); return true; }

		public static bool GetAchievement(string name, out bool achieved) {
			achieved = _achievements.Contains(name);
			return true;
		}

		public static bool ResetAllStats(bool achievementsToo) {
			_stats.Clear();
			if (achievementsToo) {
				_achievements.Clear();
			}
			return true;
		}

		public static bool StoreStats() {
			stored.Clear();
			stored.UnionWith(_achievements);
			return true;
		}

		public static SteamAPICall_t FindLeaderboard(string name) {
			int index = _boards.FindIndex(b => b.name == name);
			// m_bLeaderboardFound stays 0 here even when the board exists, while Steam sets it to
			// 1. Only a non-zero handle tells that a board was found.
			return SteamAPI.queueResult(new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)(index + 1) } });
		}

		public static SteamAPICall_t FindOrCreateLeaderboard(string name, ELeaderboardSortMethod sort, ELeaderboardDisplayType display) {
			if (!_boards.Exists(b => b.name == name)) {
				_boards.Add(new Board { name = name, sort = sort, display = display });
			}
			return FindLeaderboard(name);
		}

		static Board board(SteamLeaderboard_t handle) {
			ulong index = handle.m_SteamLeaderboard;
			return index >= 1 && index <= (ulong)_boards.Count ? _boards[(int)index - 1] : null;
		}

		public static string GetLeaderboardName(SteamLeaderboard_t handle) {
			Board b = board(handle);
			return b == null ? string.Empty : b.name;
		}

		public static int GetLeaderboardEntryCount(SteamLeaderboard_t handle) {
			Board b = board(handle);
			return b == null ? 0 : b.scores.Count;
		}

		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t handle, ELeaderboardUploadScoreMethod method, int score, int[] details, int detailCount) {
			Board b = board(handle);
			ulong user = SteamUser.GetSteamID().m_SteamID;
			int old;
			// The upload method is ignored, so a worse score never replaces a better one, unlike
			// Steam's ForceUpdate. The details are not stored.
			if (b != null && (!b.scores.TryGetValue(user, out old) || (b.sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? score < old : score > old))) {
				b.scores[user] = score;
			}
			return SteamAPI.queueResult(new LeaderboardScoreUploaded_t());
		}

		// Global: ranks start..end (1-based); around user: the user's rank plus start..end; friends:
		// the user and the friends (there are none), whatever the range.
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t handle, ELeaderboardDataRequest request, int start, int end) {
			Board b = board(handle);
			ulong user = SteamUser.GetSteamID().m_SteamID;
			List<LeaderboardEntry_t> ranked = new List<LeaderboardEntry_t>();
			if (b != null) {
				IEnumerable<KeyValuePair<ulong, int>> sorted = b.sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? b.scores.OrderBy(s => s.Value) : b.scores.OrderByDescending(s => s.Value);
				foreach (KeyValuePair<ulong, int> s in sorted) {
					ranked.Add(new LeaderboardEntry_t { m_steamIDUser = new CSteamID(s.Key), m_nGlobalRank = ranked.Count + 1, m_nScore = s.Value });
				}
			}
			long first = start, last = end;
			if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser) {
				int rank = ranked.FindIndex(e => e.m_steamIDUser.m_SteamID == user) + 1;
				first = rank == 0 ? 1 : rank + (long)start;
				last = rank == 0 ? 0 : rank + (long)end;
			}
			LeaderboardEntry_t[] entries = ranked.Where(e => request == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends ? e.m_steamIDUser.m_SteamID == user : e.m_nGlobalRank >= first && e.m_nGlobalRank <= last).ToArray();
			_downloads.Add(entries);
			return SteamAPI.queueResult(new LeaderboardScoresDownloaded_t {
				m_hSteamLeaderboard = handle,
				m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)_downloads.Count },
				m_cEntryCount = entries.Length
			});
		}

		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t handle, int index, out LeaderboardEntry_t entry, int[] details, int detailsMax) {
			ulong download = handle.m_SteamLeaderboardEntries;
			LeaderboardEntry_t[] entries = download >= 1 && download <= (ulong)_downloads.Count ? _downloads[(int)download - 1] : new LeaderboardEntry_t[0];
			entry = index >= 0 && index < entries.Length ? entries[index] : new LeaderboardEntry_t();
			return index >= 0 && index < entries.Length;
		}

		internal static void reset() {
			_boards.Clear();
			_downloads.Clear();
			_stats.Clear();
			_achievements.Clear();
			stored.Clear();
		}
	}
}
