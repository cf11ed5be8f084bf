// Stand-in for Steamworks.NET (Steam store and sign-in service): the ids, handles, callback
// structs, enums and the warning hook delegate the game uses.
using System.Text;

namespace Steamworks {
	public struct CSteamID {
		public static readonly CSteamID Nil = new CSteamID();
		public ulong m_SteamID;
		public CSteamID(ulong id) { m_SteamID = id; }
		public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
		public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
		public override bool Equals(object o) { return o is CSteamID && ((CSteamID)o).m_SteamID == m_SteamID; }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct AppId_t {
		public uint m_AppId;
		public AppId_t(uint id) { m_AppId = id; }
	}

	public struct PublishedFileId_t {
		public ulong m_PublishedFileId;
	}

	public struct SteamAPICall_t {
		public ulong m_SteamAPICall;
	}

	public struct SteamLeaderboard_t {
		public ulong m_SteamLeaderboard;
	}

	public struct SteamLeaderboardEntries_t {
		public ulong m_SteamLeaderboardEntries;
	}

	public struct LeaderboardEntry_t {
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
	}

	public struct LeaderboardFindResult_t {
		public SteamLeaderboard_t m_hSteamLeaderboard;
	}

	public struct LeaderboardScoresDownloaded_t {
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	public struct LeaderboardScoreUploaded_t {
	}

	public struct LobbyCreated_t {
	}

	public struct LobbyEnter_t {
		public ulong m_ulSteamIDLobby;
	}

	public struct LobbyDataUpdate_t {
	}

	public struct GameLobbyJoinRequested_t {
		public CSteamID m_steamIDLobby;
	}

	public enum ELeaderboardSortMethod {
		k_ELeaderboardSortMethodAscending,
		k_ELeaderboardSortMethodDescending,
	}

	public enum ELeaderboardDisplayType {
		k_ELeaderboardDisplayTypeNumeric,
		k_ELeaderboardDisplayTypeTimeMilliSeconds,
	}

	public enum ELeaderboardDataRequest {
		k_ELeaderboardDataRequestGlobal,
		k_ELeaderboardDataRequestGlobalAroundUser,
		k_ELeaderboardDataRequestFriends,
	}

	public enum ELeaderboardUploadScoreMethod {
		k_ELeaderboardUploadScoreMethodKeepBest,
	}

	public enum ELobbyType {
		k_ELobbyTypePrivate,
		k_ELobbyTypeFriendsOnly,
	}

	public enum EFriendFlags {
		k_EFriendFlagImmediate,
	}

	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);
}
