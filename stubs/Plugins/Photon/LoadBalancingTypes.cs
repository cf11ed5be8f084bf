// Stand-in for Photon LoadBalancing (the game's server): client states, error and operation codes,
// room options, lobby, event options, players, rooms and web-RPC responses.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon.LoadBalancing {
	public enum ClientState {
		Uninitialized,
		ConnectingToNameServer,
		ConnectedToMaster,
		JoinedLobby,
		ConnectingToGameserver,
		Joined,
		Leaving,
		Disconnecting,
		Disconnected,
	}

	/// <summary>
	/// Small sequential values in this stub, not Photon's own error codes (GameFull is 32765
	/// there), so only comparisons through these named constants behave alike.
	/// </summary>
	public static class ErrorCode {
		public const short Ok = 0;
		public const short InvalidAuthentication = 1;
		public const short MaxCcuReached = 2;
		public const short GameFull = 3;
		public const short GameClosed = 4;
		public const short JoinFailedFoundActiveJoiner = 5;
		public const short JoinFailedFoundInactiveJoiner = 6;
		public const short JoinFailedWithRejoinerNotFound = 7;
		public const short ExternalHttpCallFailed = 8;
	}

	/// <summary>
	/// Small sequential values in this stub, not Photon's operation codes (Authenticate is 230
	/// there).
	/// </summary>
	public static class OperationCode {
		public const byte Authenticate = 1;
		public const byte JoinLobby = 2;
		public const byte LeaveLobby = 3;
		public const byte JoinGame = 4;
		public const byte Leave = 5;
		public const byte SetProperties = 6;
		public const byte WebRpc = 7;
	}

	public class RoomOptions {
		public bool IsOpen = true;
		public bool IsVisible = true;
		public int MaxPlayers;
		public int PlayerTtl;
		public int EmptyRoomTtl;
		public bool CheckUserOnJoin;
		public Hashtable CustomRoomProperties;
		public string[] CustomRoomPropertiesForLobby;
	}

	public class TypedLobby {
		public static readonly TypedLobby Default = new TypedLobby();
	}

	public class RaiseEventOptions {
		public static readonly RaiseEventOptions Default = new RaiseEventOptions();
	}

	public class Player {
		public int ID;
	}

	public class LoadBalancingPeer {
		/// <summary>
		/// Does nothing here, since this peer starts no thread and sends nothing.
		/// </summary>
		public void StopThread() { }
	}

	public class Room {
		readonly LoadBalancingClient _client;
		public string Name { get; private set; }
		public Hashtable CustomProperties { get; private set; }

		internal Room(LoadBalancingClient client, string name, Hashtable properties) {
			_client = client;
			Name = name;
			CustomProperties = properties;
		}

		// Kept locally at once; the server keeps them, answers SetProperties and tells the others.
		public void SetCustomProperties(Hashtable properties) {
			LoadBalancingServer.merge(CustomProperties, properties);
			if (_client.State == ClientState.Joined && _client.CurrentRoom == this) {
				LoadBalancingServer.setProperties(_client, properties);
			}
		}
	}

	public class WebRpcResponse {
		public string Name { get; private set; }
		public int ReturnCode { get; private set; }
		public string DebugMessage { get; private set; }
		public Dictionary<string, object> Parameters { get; private set; }

		public WebRpcResponse(OperationResponse response) {
			Name = response[LoadBalancingServer.UriPath] as string;
			ReturnCode = response[LoadBalancingServer.WebRpcReturnCode] is int ? (int)response[LoadBalancingServer.WebRpcReturnCode] : -1;
			DebugMessage = response[LoadBalancingServer.WebRpcReturnMessage] as string;
			Parameters = response[LoadBalancingServer.WebRpcParameters] as Dictionary<string, object>;
		}

		public string ToStringFull() {
			return string.Format("{0}={1}: {{{2}}} \"{3}\"", Name, ReturnCode, Parameters == null ? string.Empty : string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)), DebugMessage);
		}
	}
}
