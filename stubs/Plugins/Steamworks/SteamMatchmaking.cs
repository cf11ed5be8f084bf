// Stand-in for Steamworks.NET (Steam store and sign-in service): lobbies kept in process memory;
// created/entered/data-updated notices come through SteamAPI.RunCallbacks.
using System.Collections.Generic;

namespace Steamworks {
	public static class SteamMatchmaking {
		class Lobby {
			public ELobbyType type;
			public int maxMembers;
			public readonly List<CSteamID> members = new List<CSteamID>();
			public readonly Dictionary<string, string> data = new Dictionary<string, string>();
		}

		static readonly Dictionary<ulong, Lobby> _lobbies = new Dictionary<ulong, Lobby>();
		static ulong _lastLobby = 109775240000000000UL;

		public static SteamAPICall_t CreateLobby(ELobbyType type, int maxMembers) {
			ulong id = ++_lastLobby;
			Lobby lobby = new Lobby { type = type, maxMembers = maxMembers };
			lobby.members.Add(SteamUser.GetSteamID());
			_lobbies[id] = lobby;
			SteamAPI.queueCallback(new LobbyCreated_t());
			SteamAPI.queueCallback(new LobbyEnter_t { m_ulSteamIDLobby = id });
			return SteamAPI.queueResult(new LobbyCreated_t());
		}

		// A lobby that does not exist (or is full) is still reported entered, but gets no member
		// and no data.
		public static SteamAPICall_t JoinLobby(CSteamID id) {
			Lobby lobby;
			if (_lobbies.TryGetValue(id.m_SteamID, out lobby) && !lobby.members.Contains(SteamUser.GetSteamID()) && (lobby.maxMembers <= 0 || lobby.members.Count < lobby.maxMembers)) {
				lobby.members.Add(SteamUser.GetSteamID());
			}
			LobbyEnter_t enter = new LobbyEnter_t { m_ulSteamIDLobby = id.m_SteamID };
			SteamAPI.queueCallback(enter);
			return SteamAPI.queueResult(enter);
		}

		// The first remaining member owns the lobby; an empty lobby is gone.
		public static void LeaveLobby(CSteamID id) {
			Lobby lobby;
			if (_lobbies.TryGetValue(id.m_SteamID, out lobby)) {
				lobby.members.Remove(SteamUser.GetSteamID());
				if (lobby.members.Count == 0) {
					_lobbies.Remove(id.m_SteamID);
				}
			}
		}

		public static CSteamID GetLobbyOwner(CSteamID id) {
			Lobby lobby;
			return _lobbies.TryGetValue(id.m_SteamID, out lobby) ? lobby.members[0] : CSteamID.Nil;
		}

		// Only the owner may set lobby data.
		public static bool SetLobbyData(CSteamID id, string key, string value) {
			if (GetLobbyOwner(id) != SteamUser.GetSteamID()) {
				return false;
			}
			_lobbies[id.m_SteamID].data[key] = value;
			SteamAPI.queueCallback(new LobbyDataUpdate_t());
			return true;
		}

		public static string GetLobbyData(CSteamID id, string key) {
			Lobby lobby;
			string value;
			return _lobbies.TryGetValue(id.m_SteamID, out lobby) && lobby.data.TryGetValue(key, out value) ? value : string.Empty;
		}

		internal static void reset() {
			_lobbies.Clear();
		}
	}
}
