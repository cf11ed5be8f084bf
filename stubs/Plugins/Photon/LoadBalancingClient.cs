// Stand-in for Photon LoadBalancing (the game's server): a client of the in-process server
// (LoadBalancingServer). Requests are answered at once but their responses, status changes and
// events wait in this client's queue until Service() delivers them.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon.LoadBalancing {
	public class LoadBalancingClient {
		readonly Queue<Action> _incoming = new Queue<Action>();
		public LoadBalancingPeer loadBalancingPeer = new LoadBalancingPeer();
		public string AppId;
		public string AppVersion;
		public string UserId;
		public string NickName;
		public string MasterServerAddress { get; private set; }
		public ClientState State { get; private set; }
		public bool IsConnected { get; private set; }
		public Room CurrentRoom { get; private set; }
		public Player LocalPlayer { get; private set; }

		/// <summary>
		/// The protocol is ignored in this stub: no peer connection is set up, and every operation
		/// goes straight to the in-process server.
		/// </summary>
		public LoadBalancingClient(ConnectionProtocol protocol) {
			LocalPlayer = new Player();
		}

		internal void receive(OperationResponse response) { _incoming.Enqueue(() => OnOperationResponse(response)); }
		internal void receive(EventData eventData) { _incoming.Enqueue(() => OnEvent(eventData)); }
		void receive(StatusCode status) { _incoming.Enqueue(() => OnStatusChanged(status)); }

		public void Service() {
			for (int n = _incoming.Count; n > 0 && _incoming.Count > 0; n--) {
				_incoming.Dequeue()();
			}
		}

		public bool ConnectToRegionMaster(string region) {
			if (IsConnected || State == ClientState.ConnectingToNameServer) {
				return false;
			}
			// The region only names the address here; every region reaches the same in-process
			// server rather than a Photon region.
			MasterServerAddress = "in-process " + region;
			State = ClientState.ConnectingToNameServer;
			if (!LoadBalancingServer.connect(this)) {
				receive(StatusCode.Disconnect);
				return true;
			}
			receive(StatusCode.Connect);
			receive(new OperationResponse { OperationCode = OperationCode.Authenticate });
			return true;
		}

		// Leaves the room (keeping the slot when the room keeps players) and drops what is still queued.
		public void Disconnect() {
			if (State == ClientState.Uninitialized || State == ClientState.Disconnecting || State == ClientState.Disconnected) {
				return;
			}
			LoadBalancingServer.disconnect(this);
			_incoming.Clear();
			IsConnected = false;
			State = ClientState.Disconnecting;
			receive(StatusCode.Disconnect);
		}

		// The server went offline: what is queued is lost and the server's disconnect is reported.
		internal void dropped() {
			_incoming.Clear();
			receive(StatusCode.DisconnectByServer);
		}

		public bool OpLeaveLobby() {
			if (State != ClientState.JoinedLobby) {
				return false;
			}
			receive(new OperationResponse { OperationCode = OperationCode.LeaveLobby });
			return true;
		}

		public bool OpJoinOrCreateRoom(string roomName, int actorNumber, RoomOptions options, TypedLobby lobby) {
			if (State != ClientState.JoinedLobby && State != ClientState.ConnectedToMaster) {
				return false;
			}
			// The lobby argument is ignored in this stub.
			receive(LoadBalancingServer.joinOrCreate(this, roomName, actorNumber, options ?? new RoomOptions()));
			return true;
		}

		public bool OpLeaveRoom(bool willComeBack) {
			if (State != ClientState.Joined) {
				return false;
			}
			LoadBalancingServer.leave(this, willComeBack);
			State = ClientState.Leaving;
			receive(new OperationResponse { OperationCode = OperationCode.Leave });
			return true;
		}

		public bool OpRaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) {
			if (State != ClientState.Joined) {
				return false;
			}
			// The reliability flag and the options are ignored here, so the event always goes to
			// every other active actor of the room, while Photon lets RaiseEventOptions choose the
			// receivers.
			LoadBalancingServer.raiseEvent(this, eventCode, eventContent);
			return true;
		}

		public bool OpWebRpc(string uriPath, object parameters) {
			if (!IsConnected) {
				return false;
			}
			receive(LoadBalancingServer.webRpc(uriPath, parameters));
			return true;
		}

		public virtual void OnOperationResponse(OperationResponse response) {
			bool ok = response.ReturnCode == ErrorCode.Ok;
			switch (response.OperationCode) {
				case OperationCode.Authenticate:
				case OperationCode.LeaveLobby:
					State = ClientState.ConnectedToMaster;
					if (response.OperationCode == OperationCode.Authenticate) {
						receive(new OperationResponse { OperationCode = OperationCode.JoinLobby });
					}
					break;
				case OperationCode.JoinLobby:
					State = ClientState.JoinedLobby;
					break;
				case OperationCode.JoinGame:
					if (ok) {
						CurrentRoom = new Room(this, (string)response[LoadBalancingServer.RoomName], (Hashtable)response[LoadBalancingServer.Properties]);
						LocalPlayer.ID = (int)response[LoadBalancingServer.ActorNr];
						State = ClientState.Joined;
					}
					break;
				case OperationCode.Leave:
					CurrentRoom = null;
					State = ClientState.ConnectedToMaster;
					receive(new OperationResponse { OperationCode = OperationCode.JoinLobby });
					break;
			}
		}

		public virtual void OnStatusChanged(StatusCode statusCode) {
			if (statusCode == StatusCode.Connect) {
				IsConnected = true;
			}
			else {
				IsConnected = false;
				CurrentRoom = null;
				State = ClientState.Disconnected;
			}
		}

		public virtual void OnEvent(EventData eventData) {
			if (eventData.Code == LoadBalancingServer.PropertiesChanged && CurrentRoom != null) {
				LoadBalancingServer.merge(CurrentRoom.CustomProperties, (Hashtable)eventData[LoadBalancingServer.Properties]);
			}
		}
	}
}
