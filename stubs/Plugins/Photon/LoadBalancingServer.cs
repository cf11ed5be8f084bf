// Stand-in for Photon LoadBalancing (the game's server), not Photon API: the in-process server
// shared by every LoadBalancingClient of the process. Rooms by name with actor numbers, inactive
// actors kept while the room keeps players (PlayerTtl), room properties, events to the other
// actors, and the job web service "webhook_jobs.php" kept in a table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon.LoadBalancing {
	internal static class LoadBalancingServer {
		internal const byte RoomName = 255, ActorNr = 254, PropertiesChanged = 253, Properties = 251, Data = 245;
		internal const byte UriPath = 209, WebRpcParameters = 208, WebRpcReturnCode = 207, WebRpcReturnMessage = 206;

		internal class Actor {
			public int number;
			public string userId;
			public LoadBalancingClient client;
		}

		internal class GameRoom {
			public RoomOptions options;
			public readonly Hashtable properties = new Hashtable();
			public readonly List<Actor> actors = new List<Actor>();
		}

		static readonly Dictionary<string, GameRoom> _rooms = new Dictionary<string, GameRoom>();
		static readonly SortedDictionary<int, Hashtable> _jobs = new SortedDictionary<int, Hashtable>();
		static readonly List<LoadBalancingClient> _connected = new List<LoadBalancingClient>();
		static int _lastJobId;
		internal static bool online = true;

		// A client connects while the server is online; going offline drops every connected client.
		internal static bool connect(LoadBalancingClient client) {
			if (online && !_connected.Contains(client)) {
				_connected.Add(client);
			}
			return online;
		}

		internal static void disconnect(LoadBalancingClient client) {
			leave(client, true);
			_connected.Remove(client);
		}

		internal static void setOnline(bool value) {
			online = value;
			if (!value) {
				foreach (LoadBalancingClient client in _connected.ToArray()) {
					disconnect(client);
					client.dropped();
				}
			}
		}

		internal static GameRoom room(string name) {
			GameRoom room;
			_rooms.TryGetValue(name, out room);
			return room;
		}

		internal static IEnumerable<Hashtable> jobs { get { return _jobs.Values; } }

		internal static void reset() {
			_rooms.Clear();
			_jobs.Clear();
			_connected.Clear();
			online = true;
		}

		internal static void merge(Hashtable target, Hashtable changes) {
			if (changes == null) {
				return;
			}
			foreach (KeyValuePair<object, object> change in changes) {
				if (change.Value == null) {
					target.Remove(change.Key);
				}
				else {
					target[change.Key] = change.Value;
				}
			}
		}

		static Hashtable copy(Hashtable source) {
			Hashtable result = new Hashtable();
			merge(result, source);
			return result;
		}

		static GameRoom roomOf(LoadBalancingClient client, out Actor actor) {
			foreach (GameRoom room in _rooms.Values) {
				actor = room.actors.Find(a => a.client == client);
				if (actor != null) {
					return room;
				}
			}
			actor = null;
			return null;
		}

		// A fresh join (actor 0) gets the next actor number; a rejoin (actor number given) takes back
		// the inactive slot of the same user (CheckUserOnJoin) or of that actor number.
		internal static OperationResponse joinOrCreate(LoadBalancingClient client, string name, int actorNumber, RoomOptions options) {
			OperationResponse response = new OperationResponse { OperationCode = OperationCode.JoinGame };
			GameRoom room;
			bool created = !_rooms.TryGetValue(name, out room);
			if (created) {
				room = new GameRoom { options = options };
				merge(room.properties, options.CustomRoomProperties);
			}
			Actor actor = room.actors.Find(a => room.options.CheckUserOnJoin ? a.userId == client.UserId : a.number == actorNumber);
			int activeCount = room.actors.Count(a => a.client != null);
			if (actor != null && actor.client != null) {
				response.ReturnCode = ErrorCode.JoinFailedFoundActiveJoiner;
			}
			else if (actor != null && actorNumber == 0) {
				response.ReturnCode = ErrorCode.JoinFailedFoundInactiveJoiner;
			}
			else if (actor == null && actorNumber != 0 && !created) {
				response.ReturnCode = ErrorCode.JoinFailedWithRejoinerNotFound;
			}
			else if (actor == null && !room.options.IsOpen) {
				response.ReturnCode = ErrorCode.GameClosed;
			}
			else if (room.options.MaxPlayers > 0 && activeCount >= room.options.MaxPlayers) {
				response.ReturnCode = ErrorCode.GameFull;
			}
			if (response.ReturnCode != ErrorCode.Ok) {
				response.DebugMessage = "Join of room " + name + " failed";
				return response;
			}
			if (actor == null) {
				actor = new Actor { number = room.actors.Count == 0 ? 1 : room.actors.Max(a => a.number) + 1, userId = client.UserId };
				room.actors.Add(actor);
			}
			actor.client = client;
			_rooms[name] = room;
			response.Parameters[RoomName] = name;
			response.Parameters[ActorNr] = actor.number;
			response.Parameters[Properties] = copy(room.properties);
			return response;
		}

		// The slot stays (inactive) when the actor will come back and the room keeps players.
		internal static void leave(LoadBalancingClient client, bool willComeBack) {
			Actor actor;
			GameRoom room = roomOf(client, out actor);
			if (room == null) {
				return;
			}
			// Any nonzero PlayerTtl keeps the inactive slot with no time limit in this stub, while
			// Photon drops an inactive actor once PlayerTtl milliseconds have passed.
			if (willComeBack && room.options.PlayerTtl != 0) {
				actor.client = null;
			}
			else {
				room.actors.Remove(actor);
			}
			// The room is removed as soon as its last actor, active or inactive, is gone;
			// EmptyRoomTtl is never read here, while Photon keeps an empty room for that long.
			if (room.actors.Count == 0) {
				_rooms.Remove(_rooms.First(r => r.Value == room).Key);
			}
		}

		static void sendToOthers(GameRoom room, Actor sender, byte code, byte key, Func<object> content) {
			foreach (Actor other in room.actors) {
				if (other != sender && other.client != null) {
					EventData eventData = new EventData { Code = code };
					eventData.Parameters[key] = content();
					eventData.Parameters[ActorNr] = sender.number;
					other.client.receive(eventData);
				}
			}
		}

		internal static void raiseEvent(LoadBalancingClient client, byte code, object content) {
			Actor actor;
			GameRoom room = roomOf(client, out actor);
			if (room != null) {
				sendToOthers(room, actor, code, Data, () => content);
			}
		}

		internal static void setProperties(LoadBalancingClient client, Hashtable properties) {
			Actor actor;
			GameRoom room = roomOf(client, out actor);
			if (room == null) {
				return;
			}
			merge(room.properties, properties);
			client.receive(new OperationResponse { OperationCode = OperationCode.SetProperties });
			sendToOthers(room, actor, PropertiesChanged, Properties, () => copy(properties));
		}

		// Parameters as a web service hands them back: maps become Dictionary<string, object>, arrays
		// (but byte arrays) object[].
		static object wire(object value) {
			IDictionary map = value as IDictionary;
			if (map != null) {
				Dictionary<string, object> result = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in map) {
					result[entry.Key.ToString()] = wire(entry.Value);
				}
				return result;
			}
			Array array = value as Array;
			return array != null && !(value is byte[]) ? array.Cast<object>().Select(wire).ToArray() : value;
		}

		// Jobs: Add (gives JobId), Remove, FinishedJob (keeps FinishedData), GetJobs (the company's own
		// jobs with MyCompanyOnly; else the unfinished jobs of other companies: by the friends listed in
		// Friends, or, with Friends empty, those not offered to friends only).
		internal static OperationResponse webRpc(string uriPath, object parameters) {
			OperationResponse response = new OperationResponse { OperationCode = OperationCode.WebRpc };
			Hashtable request = parameters as Hashtable;
			if (uriPath != "webhook_jobs.php" || request == null) {
				response.ReturnCode = ErrorCode.ExternalHttpCallFailed;
				response.DebugMessage = "No web service for " + uriPath;
				return response;
			}
			Hashtable result = new Hashtable();
			result["Type"] = request["Type"];
			Hashtable job;
			int returnCode = 0;
			switch (request["Type"] as string) {
				case "Add":
					_jobs[++_lastJobId] = request;
					result["JobId"] = _lastJobId;
					break;
				case "Remove":
					_jobs.Remove((int)request["JobId"]);
					break;
				case "FinishedJob":
					if (_jobs.TryGetValue((int)request["JobId"], out job)) {
						job["FinishedData"] = request["FinishedData"];
					}
					break;
				case "GetJobs":
					string company = (string)request["CompanyName"];
					string[] friends = ((string)request["Friends"] ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
					bool companyOnly = request["MyCompanyOnly"] is bool && (bool)request["MyCompanyOnly"];
					result["Jobs"] = _jobs.Where(j => companyOnly ? (string)j.Value["CompanyName"] == company
						: (string)j.Value["CompanyName"] != company && j.Value["FinishedData"] == null && (friends.Length > 0 ? friends.Contains((string)j.Value["Owner"]) : !(j.Value["FriendsOnly"] is bool && (bool)j.Value["FriendsOnly"])))
						.Select(j => new Hashtable { { "JobId", j.Key.ToString() }, { "Owner", j.Value["Owner"] }, { "CompanyName", j.Value["CompanyName"] }, { "JobData", j.Value["Data"] }, { "FinishedData", j.Value["FinishedData"] } })
						.ToArray();
					break;
				default:
					returnCode = 1;
					break;
			}
			response.Parameters[UriPath] = uriPath;
			response.Parameters[WebRpcReturnCode] = returnCode;
			response.Parameters[WebRpcReturnMessage] = returnCode == 0 ? string.Empty : "Unknown request type";
			response.Parameters[WebRpcParameters] = wire(result);
			return response;
		}
	}
}
