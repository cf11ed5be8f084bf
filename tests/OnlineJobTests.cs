using System;
using System.IO;
using System.Linq;
using CyriTec;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Xunit;
using Object = UnityEngine.Object;

// Online play from the start (issue 15): sharing a company, invites, shareholders, chat and changelog, job offers, sync.
// The game's server and Steam are the stand-ins; the other player is either the game restarted as another Steam user
// (STEAM_USER_ID, read when Steam starts) or a client of the server speaking for the other game as its code would.
[Collection("Host")]
public class OnlineJobTests
{
	const ulong me = 76561190000000001UL, friend = 76561190000000002UL;
	static Company company { get { return Object.FindObjectOfType<Company>(); } }
	static Company.CompanyData data { get { return company.getCompanyData(); } }
	static NetworkManager network { get { return Object.FindObjectOfType<NetworkManager>(); } }
	static TabletMenuStateMachine tablet { get { return TabletMenuStateMachine.inst; } }

	/// <summary>The test's body on a fresh data folder and fresh servers; the folder and the servers' state go afterwards.</summary>
	static void run(Action body)
	{
		string folder = Play.newData();
		try
		{
			PhotonTestControl.reset();
			Play.data = folder;
			body();
			Assert.Equal("", Play.errors());
		}
		finally
		{
			Environment.SetEnvironmentVariable("STEAM_USER_ID", null);
			UnityEngine.Host.reset();
			PhotonTestControl.reset();
			typeof(BUSLocaKeys).TypeInitializer.Invoke(null, null);
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	/// <summary>Starts the game as this Steam user (a new process) and loads the company; a new one skips the tutorial.</summary>
	static void startAs(ulong user, string name)
	{
		Assert.Equal("", Play.errors());
		UnityEngine.Host.reset();
		Environment.SetEnvironmentVariable("STEAM_USER_ID", user.ToString());
		bool isNew = !File.Exists(Path.Combine(Play.data, "Saves", "Games", name + ".save"));
		Play.start(Play.data, name);
		if (isNew) Play.answer("dlg_tutorial", "buttonNo");
		Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
	}

	/// <summary>A new company, shared through the tablet's Online button; returns its room.</summary>
	static string shared(string name)
	{
		startAs(me, name);
		Play.click(tablet.onlineButton);
		Play.answer("dlg_setCompanyOnline_title", "buttonOkYes");
		Play.until(() => data.shareholders.Count == 1 && !company.isPerformingSyncedOperation() && save(name).companyOnlineID != "", "the company shared");
		return network.getCurrentRoom().Name;
	}

	static CompanySaveGame save(string name) { return BUSSaveGamesManager.loadSaveGame(name, true); }

	/// <summary>The company data the room holds, as another game reads it.</summary>
	static Company.CompanyData roomData(string room)
	{
		return GARRETRASerializer.DeserializeCompressed<Company.CompanyData>((byte[])PhotonTestControl.roomProperty(room, NetworkManager.roomPropertyCompanyData));
	}

	/// <summary>Another game's client of the server, in the room, as that game's NetworkManager joins it.</summary>
	static LoadBalancingClient otherGame(ulong user, string room)
	{
		var client = new LoadBalancingClient(ConnectionProtocol.Udp) { UserId = user.ToString() };
		client.ConnectToRegionMaster("eu");
		client.Service();
		client.Service();
		client.OpJoinOrCreateRoom(room, 0, new RoomOptions { PlayerTtl = int.MaxValue, CheckUserOnJoin = true }, TypedLobby.Default);
		client.Service();
		return client;
	}

	[Fact]
	public void shareTheCompany()
	{
		run(() =>
		{
			string room = shared("Share Busses");
			Assert.StartsWith("Share Busses_", room);
			Assert.True(data.isShared);
			Assert.Equal(new[] { me }, data.shareholders.Select(s => s.steamID));
			Assert.IsType<CompanyChangelog.JoinedCompany>(data.changelogLines.Last());
			CompanySaveGameHeader header = BUSSaveGamesManager.loadSaveGameHeader("Share Busses");
			Assert.True(header.isShared);
			Assert.Equal(room, header.photonRoomName);
			Assert.Equal(1, header.photonRoomActorNo);
			Assert.Equal(new[] { "1:" + me }, PhotonTestControl.actors(room));
			Assert.Equal(new[] { me }, roomData(room).shareholders.Select(s => s.steamID));

			// Meanwhile another shareholder's game uploads a change; loading the save again rejoins the room and takes its data.
			Company.CompanyData changed = roomData(room);
			changed.money = 777;
			UnityEngine.Host.reset();
			otherGame(friend, room).CurrentRoom.SetCustomProperties(new Hashtable { { NetworkManager.roomPropertyCompanyData, GARRETRASerializer.SerializeAndCompress(changed) } });
			startAs(me, "Share Busses");
			Play.until(() => network.isConnectedToPhotonRoom(), "the room rejoined");
			Assert.Equal(room, network.getCurrentRoom().Name);
			Assert.Equal(1, network.getCurrentActorNumberInRoom());
			Assert.Equal(777, data.money);

			// Offline, the card refuses to load the shared company.
			Assert.Equal("", Play.errors());
			UnityEngine.Host.reset();
			PhotonTestControl.online = false;
			Play.start(Play.data);
			LoadedCompanyEntry card = Object.FindObjectOfType<LoadedCompanyEntry>();
			Play.click(Example.Scenes.field<UIButton>(card, "cardButton"));
			Play.click(Example.Scenes.field<UIButton>(card, "loadButton"));
			Assert.NotNull(Play.dialogue("dlg_cannotLoadOnlineCompany_title"));
			Play.wait(2);
			Assert.Null(Object.FindObjectOfType<Company>());
		});
	}
}
