using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CyriTec;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Steamworks;
using Xunit;
using Object = UnityEngine.Object;

// Online play from the start: sharing a company, invites, shareholders, chat and changelog, job offers, sync.
// The game's server and Steam are the stand-ins; the other player is either the game restarted as another Steam user
// (STEAM_USER_ID, read when Steam starts) or a client of the server speaking for the other game as its code would.
[Collection("Host")]
public class OnlineJobTests
{
	const ulong me = 76561190000000100UL, friend = 76561190000000101UL, stranger = 76561190000000102UL;
	static readonly List<string> s_folders = new List<string>();
	static Company company { get { return Object.FindObjectOfType<Company>(); } }
	static Company.CompanyData data { get { return company.getCompanyData(); } }
	static NetworkManager network { get { return Object.FindObjectOfType<NetworkManager>(); } }
	static TabletMenuStateMachine tablet { get { return TabletMenuStateMachine.inst; } }

	/// <summary>The test's body on a fresh data folder and fresh servers; the folders and the servers' state go afterwards.</summary>
	static void run(Action body)
	{
		try
		{
			// What tests run before this one logged is not this test's.
			Play.log.Clear();
			PhotonTestControl.reset();
			Play.data = folder();
			body();
			Assert.Equal("", Play.errors());
		}
		finally
		{
			setUser(me);
			UnityEngine.Host.reset();
			PhotonTestControl.reset();
			SteamTestControl.reset();
			foreach (string f in s_folders)
				if (Directory.Exists(f)) Directory.Delete(f, true);
			s_folders.Clear();
		}
	}

	/// <summary>The Steam user the next start of the game runs as: me ("Player"), or Friend1 (my friend), Friend2.</summary>
	static void setUser(ulong user)
	{
		Environment.SetEnvironmentVariable("STEAM_USER_ID", user == me ? null : user.ToString());
		Environment.SetEnvironmentVariable("STEAM_USER_NAME", user == me ? null : "Friend" + (user - me));
		Environment.SetEnvironmentVariable("STEAM_USER_FRIENDS", user == friend ? me.ToString() : null);
	}

	/// <summary>A new data folder: another machine's game.</summary>
	static string folder()
	{
		s_folders.Add(Play.newData());
		return s_folders.Last();
	}

	/// <summary>Starts the game as this Steam user (a new process) on this data folder (the machine; at first mine) and loads
	/// the company; a new one skips the tutorial.</summary>
	static void startAs(ulong user, string name, string dataFolder = null)
	{
		Assert.Equal("", Play.errors());
		UnityEngine.Host.reset();
		setUser(user);
		dataFolder = dataFolder ?? s_folders[0];
		bool isNew = !File.Exists(Path.Combine(dataFolder, "Saves", "Games", name + ".save"));
		Play.start(dataFolder, name);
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

	static UICompanyRefreshButton refresh { get { return Example.Scenes.field<UICompanyRefreshButton>(Object.FindObjectOfType<CompanyRefresh>(), "refreshButton"); } }

	static T find<T>(string name) where T : UnityEngine.Component { return Object.FindObjectsOfType<T>().First(c => c.name == name); }

	/// <summary>The tablet's Online button, then the online page's own button.</summary>
	static T openOnline<T>() where T : BasicMenuState
	{
		Play.click(tablet.onlineButton);
		Play.click(find<StateButton>(typeof(T).Name + "Button"));
		return Object.FindObjectOfType<T>();
	}

	/// <summary>Types the message into the chat page's field and presses Post.</summary>
	static void post(string message)
	{
		OnlineMenuChatState chat = Object.FindObjectOfType<OnlineMenuChatState>();
		Example.Scenes.field<UnityEngine.UI.InputField>(chat, "chatInput").text = message;
		Play.click(Example.Scenes.field<UIButton>(chat, "btnPost"));
	}

	/// <summary>Another game's client of the server in the company's room: joins as that game's NetworkManager joins, and
	/// speaks the game's lock protocol (LockUpdate events: scalar clock, lowest actor wins) as its notifyListeners does.</summary>
	class OtherGame : LoadBalancingClient
	{
		public int locker = -1, clock;
		public readonly List<byte> events = new List<byte>();

		public OtherGame(ulong user, string room, int actor = 0) : base(ConnectionProtocol.Udp)
		{
			UserId = user.ToString();
			ConnectToRegionMaster("eu");
			Service();
			Service();
			OpJoinOrCreateRoom(room, actor, new RoomOptions { PlayerTtl = int.MaxValue, CheckUserOnJoin = true }, TypedLobby.Default);
			Service();
		}

		public override void OnEvent(EventData e)
		{
			base.OnEvent(e);
			events.Add(e.Code);
			if (e.Code != (byte)NetworkManager.EventCode.LockUpdate) return;
			var info = GARRETRASerializer.DeserializeCompressed<NetworkManager.LockUpdateInfo>((byte[])((Dictionary<byte, object>)e[245])[1]);
			clock = Math.Max(clock, info.scalarClock);
			if (info.scalarClock != clock) return;
			if (info.lockerEntry.lockerId == -1 || locker == -1 || info.lockerEntry.lockerId < locker) locker = info.lockerEntry.lockerId;
			if (info.requireImmediateResponse) send(false);
		}

		public void send(bool immediate)
		{
			var info = new NetworkManager.LockUpdateInfo { lockerEntry = new NetworkManager.CompanyLockData { lockerId = locker, senderId = LocalPlayer.ID }, scalarClock = clock, requireImmediateResponse = immediate };
			OpRaiseEvent((byte)NetworkManager.EventCode.LockUpdate, new Dictionary<byte, object> { { 0, UserId }, { 1, GARRETRASerializer.SerializeAndCompress(info) } }, true, RaiseEventOptions.Default);
		}

		public void hold() { locker = LocalPlayer.ID; send(true); }
		public void free() { locker = -1; clock++; send(false); }

		/// <summary>Uploads the company as the game's save does: the room property, then CompanySaved to the others.</summary>
		public void upload(Company.CompanyData changed)
		{
			CurrentRoom.SetCustomProperties(new Hashtable { { NetworkManager.roomPropertyCompanyData, GARRETRASerializer.SerializeAndCompress(changed) } });
			OpRaiseEvent((byte)NetworkManager.EventCode.CompanySaved, null, true, RaiseEventOptions.Default);
		}

		/// <summary>Steps the game, this game alive, until the condition holds.</summary>
		public void until(Func<bool> condition, string what)
		{
			for (int i = 0; i < 40 && !condition(); i++) alive(0.5f);
			Assert.True(condition(), "not reached: " + what);
		}

		/// <summary>Steps the game while this game stays alive (its lock update every half second, as lockUpdateRoutine sends it).</summary>
		public void alive(float seconds)
		{
			for (float t = 0; t < seconds; t += 0.5f)
			{
				Play.wait(0.5f);
				Service();
				send(false);
			}
		}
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
			new OtherGame(friend, room).upload(changed);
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

	[Fact]
	public void stayInSync()
	{
		run(() =>
		{
			string room = shared("Sync Busses");
			OtherGame other = new OtherGame(friend, room);
			other.alive(1);
			openOnline<OnlineMenuChatState>();

			// The other shareholder holds the lock: the post waits behind the lock overlay.
			other.hold();
			other.alive(1);
			post("hello");
			other.alive(2);
			Assert.Empty(data.blackboardLines);
			Assert.True(company.isPerformingSyncedOperation());
			Assert.True(Example.Scenes.field<AcquireLockOverlay>(DialogueManager.inst, "_acquireLockOverlay").gameObject.activeSelf);
			// Its saved change reaches this company and shows the refresh button; then it frees the lock.
			Company.CompanyData changed = roomData(room);
			changed.money = 4321;
			other.upload(changed);
			other.alive(1);
			Assert.Equal(4321, data.money);
			Assert.True(refresh.gameObject.activeSelf);
			other.free();
			other.alive(2);

			// The post took the lock, ran on the room's data, saved, uploaded and freed the lock.
			Assert.Equal("hello", data.blackboardLines.Single().message);
			Assert.Equal("hello", roomData(room).blackboardLines.Single().message);
			Assert.Equal(4321, roomData(room).money);
			Assert.Equal("hello", save("Sync Busses").companyData.blackboardLines.Single().message);
			Assert.Equal(-1, other.locker);
			Assert.Contains((byte)NetworkManager.EventCode.CompanySaved, other.events);

			// The refresh button re-enters the page on the room's data and hides.
			Play.click(refresh);
			Assert.False(refresh.gameObject.activeSelf);

			// After a disconnect the game rejoins its room, as the same actor.
			PhotonTestControl.online = false;
			Play.wait(8);
			Assert.True(DialogueManager.inst.isConnectionIssueDialogueShowing());
			PhotonTestControl.online = true;
			Play.until(() => network.isConnectedToPhotonRoom() && !DialogueManager.inst.isConnectionIssueDialogueShowing(), "the room rejoined");
			Assert.Equal(room, network.getCurrentRoom().Name);
			Assert.Contains("1:" + me, PhotonTestControl.actors(room));
		});
	}

	/// <summary>The invite button on the shareholders page; returns the Steam lobby it made.</summary>
	static CSteamID invite()
	{
		Play.click(Example.Scenes.field<UIButton>(openOnline<OnlineMenuShareholderState>(), "inviteFriendBtn"));
		Play.wait(1);
		return Example.Scenes.field<CSteamID>(Object.FindObjectOfType<SteamManager>(), "_createdLobbyID");
	}

	/// <summary>This user's game, started on its own data folder to the main menu, where the user accepts the invite in Steam.</summary>
	static void acceptAs(ulong user, string dataFolder, CSteamID lobby)
	{
		Assert.Equal("", Play.errors());
		UnityEngine.Host.reset();
		setUser(user);
		Play.start(dataFolder);
		SteamTestControl.acceptInvite(lobby.m_SteamID);
	}

	[Fact]
	public void inviteAndJoin()
	{
		run(() =>
		{
			string room = shared("Invite Busses");
			CSteamID lobby = invite();
			Assert.Equal(me, SteamMatchmaking.GetLobbyOwner(lobby).m_SteamID);
			Assert.Equal(me.ToString(), SteamMatchmaking.GetLobbyData(lobby, "invitor"));
			Assert.Equal(room, SteamMatchmaking.GetLobbyData(lobby, "roomName"));

			// The friend accepts in Steam: its game joins the room, saves the shared company and loads it.
			string theirs = folder();
			acceptAs(friend, theirs, lobby);
			Play.answer("dlg_joinedCompany_title", "buttonOkYes");
			Play.until(() => data.shareholders.Count == 2 && !company.isPerformingSyncedOperation(), "the friend a shareholder");
			Assert.Equal(new[] { me, friend }, data.shareholders.Select(h => h.steamID));
			Assert.Equal(new[] { me, friend }, roomData(room).shareholders.Select(h => h.steamID));
			Assert.Contains("2:" + friend, PhotonTestControl.actors(room));
			CompanySaveGameHeader header = BUSSaveGamesManager.loadSaveGameHeader("Invite Busses");
			Assert.Equal(room, header.photonRoomName);
			Assert.Equal(2, header.photonRoomActorNo);

			// Accepted again with that save there, the game asks first; No keeps the save and the main menu.
			acceptAs(friend, theirs, lobby);
			Play.answer("dlg_saveGameDuplicate_title", "buttonNo");
			Play.wait(2);
			Assert.Null(Object.FindObjectOfType<Company>());
			Assert.Equal(2, BUSSaveGamesManager.loadSaveGameHeader("Invite Busses").photonRoomActorNo);

			// A player the owner has banned is refused.
			Company.CompanyData banned = roomData(room);
			banned.banList.Add(new Company.CompanyData.SteamPlayerInfo { steamID = stranger, knownName = "Stranger" });
			new OtherGame(me, room, 1).upload(banned);
			acceptAs(stranger, folder(), lobby);
			Play.until(() => Play.dialogue("dlg_joinFailed_title") != null, "the join refused");
			Assert.StartsWith("dlg_joinFailedBan_content_", Example.Scenes.field<UnityEngine.UI.Text>(Play.dialogue("dlg_joinFailed_title"), "dialogueText").text);
			Play.wait(2);
			Assert.False(BUSSaveGamesManager.existsSave("Invite Busses"));
			Assert.DoesNotContain(PhotonTestControl.actors(room), a => a.Contains(stranger.ToString()));
		});
	}

	static UnityEngine.Transform holderList { get { return Example.Scenes.field<UnityEngine.RectTransform>(Object.FindObjectOfType<ShareholderEntriesController>(), "listTransformRect"); } }

	/// <summary>The shareholders page's rows: name and online state.</summary>
	static string[] holders()
	{
		UnityEngine.Transform list = holderList;
		return rows<ShareholderUIEntry>(list, "shareholderName").Zip(rows<ShareholderUIEntry>(list, "onlineField"), (n, o) => n + " " + o).ToArray();
	}

	/// <summary>The row's ban (or leave, on one's own row) or unban button, when shown.</summary>
	static UIButton rowButton(string name, string button)
	{
		ShareholderUIEntry row = holderList.GetComponentsInChildren<ShareholderUIEntry>().Single(r => Example.Scenes.field<UnityEngine.UI.Text>(r, "shareholderName").text == name);
		UIButton b = Example.Scenes.field<UIButton>(row, button);
		return b.gameObject.activeSelf ? b : null;
	}

	[Fact]
	public void shareholders()
	{
		run(() =>
		{
			string room = shared("Holder Busses");
			CSteamID lobby = invite();
			string theirs = folder();
			acceptAs(friend, theirs, lobby);
			Play.answer("dlg_joinedCompany_title", "buttonOkYes");
			Play.until(() => data.shareholders.Count == 2 && !company.isPerformingSyncedOperation(), "the friend a shareholder");

			// The owner's page: each shareholder online while their game is seen, else offline; the owner bans and unbans.
			startAs(me, "Holder Busses");
			openOnline<OnlineMenuShareholderState>();
			OtherGame other = new OtherGame(friend, room, 2);
			other.alive(1);
			Assert.Equal(new[] { "Player ui_shareholders_online", "Friend1 ui_shareholders_online" }, holders());
			Play.wait(11);
			Assert.Equal(new[] { "Player ui_shareholders_online", "Friend1 ui_shareholders_offline" }, holders());
			Assert.Null(rowButton("Player", "unbanButton"));
			Play.click(rowButton("Friend1", "banButton"));
			Play.answer("dlg_banPlayer_title", "buttonOkYes");
			Play.wait(1);
			Assert.Equal(new[] { friend }, data.banList.Select(b => b.steamID));
			Assert.Equal(new[] { me }, roomData(room).shareholders.Select(h => h.steamID));
			Assert.IsType<CompanyChangelog.BannedPlayer>(roomData(room).changelogLines.Last());
			Assert.Equal(new[] { "Player ui_shareholders_online", "Friend1 ui_shareholders_banned" }, holders());

			// The banned player's game goes back to the main menu within 5 s and deletes its save.
			other.Disconnect();
			UnityEngine.Host.reset();
			setUser(friend);
			Play.start(theirs, "Holder Busses");
			Play.until(() => Play.dialogue("dlg_youHaveBeenBanned_title") != null, "the ban noticed within 5 s", 5 * 60);
			Play.answer("dlg_youHaveBeenBanned_title", "buttonOkYes");
			Play.until(() => UnityEngine.Application.loadedLevelName == Example.Scenes.mainMenu, "the main menu");
			Assert.False(BUSSaveGamesManager.existsSave("Holder Busses"));

			// The owner unbans.
			startAs(me, "Holder Busses");
			openOnline<OnlineMenuShareholderState>();
			Play.wait(1);
			Play.click(rowButton("Friend1", "unbanButton"));
			Play.answer("dlg_unbanPlayer_title", "buttonOkYes");
			Play.until(() => roomData(room).banList.Count == 0, "the unban uploaded");
			Assert.IsType<CompanyChangelog.UnbannedPlayer>(roomData(room).changelogLines.Last());

			// A shareholder who is not the owner leaves: the save goes and the game returns to the main menu.
			acceptAs(stranger, folder(), lobby);
			Play.answer("dlg_joinedCompany_title", "buttonOkYes");
			Play.until(() => data.shareholders.Count == 2 && !company.isPerformingSyncedOperation(), "the stranger a shareholder");
			openOnline<OnlineMenuShareholderState>();
			Play.wait(1);
			Assert.Null(rowButton("Player", "banButton"));
			Play.click(rowButton("Friend2", "banButton"));
			Play.answer("dlg_leaveCompany_title", "buttonOkYes");
			Play.until(() => UnityEngine.Application.loadedLevelName == Example.Scenes.mainMenu, "the main menu");
			Assert.False(BUSSaveGamesManager.existsSave("Holder Busses"));
			Assert.Equal(new[] { me }, roomData(room).shareholders.Select(h => h.steamID));
			Assert.IsType<CompanyChangelog.LeftCompany>(roomData(room).changelogLines.Last());
		});
	}

	/// <summary>Offers a job on the web service as a game's NetworkManager.createJobOffer does.</summary>
	static void offer(LoadBalancingClient client, string owner, string companyName, string offerName, bool friendsOnly)
	{
		client.OpWebRpc(NetworkManager.JOB_WEBHOOK_NAME, new Hashtable { { "Type", "Add" }, { "AppId", "YOUR_PHOTON_APP_ID" }, { "Owner", owner }, { "CompanyName", companyName }, { "FriendsOnly", friendsOnly },
			{ "Data", new Hashtable { { "BusStops", new[] { 0, 1, 2 } }, { "RouteName", "1" }, { "OfferName", offerName }, { "ReverseRoute", false } } } });
		client.Service();
	}

	/// <summary>A left click on the toggle's object, as the event system delivers it, then one frame.</summary>
	static void click(UnityEngine.Component toggle)
	{
		foreach (UnityEngine.EventSystems.IPointerClickHandler h in toggle.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>())
			h.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
		UnityEngine.Host.step();
	}

	/// <summary>The names on the route page's offer list.</summary>
	static string[] offerRows(JobOfferEntriesController offers)
	{
		return rows<JobOfferUIEntry>(Example.Scenes.field<UnityEngine.RectTransform>(offers, "listTransform"), "offerName");
	}

	[Fact]
	public void jobOffers()
	{
		run(() =>
		{
			string room = shared("Offer Busses");
			// A co-shareholder's game has offered nine jobs of the company.
			OtherGame other = new OtherGame(stranger, room);
			for (int i = 0; i < 9; i++) offer(other, stranger.ToString(), room, "Their job " + i, false);
			other.alive(1);

			// The route page: the company's route, Offer, a name, friends only, Create: the job goes to the server's table and the
			// route keeps its id.
			Play.click(tablet.routeButton);
			TabletMenuRouteState routes = Object.FindObjectOfType<TabletMenuRouteState>();
			Play.click(routes.getRouteListElement(1));
			Play.click(routes.offerJobButton);
			CreateJobOfferDialogue dialogue = Example.Scenes.field<CreateJobOfferDialogue>(DialogueManager.inst, "_createJobOfferDialogue");
			other.until(() => dialogue.gameObject.activeSelf, "the offer dialogue");
			Example.Scenes.field<UnityEngine.UI.InputField>(dialogue, "_offerNameText").text = "Morning run";
			click(Example.Scenes.field<UnityEngine.UI.Toggle>(dialogue, "_friendsOnlyToggle"));
			Play.click(Example.Scenes.field<UIButton>(dialogue, "_createButton"));
			other.until(() => company.getBusRoute(1).onlineId != -1 && !company.isPerformingSyncedOperation(), "the offer made");
			Hashtable job = PhotonTestControl.jobs().Last();
			Assert.Equal(10, PhotonTestControl.jobs().Length);
			Assert.Equal(new object[] { me.ToString(), room, true }, new[] { job["Owner"], job["CompanyName"], job["FriendsOnly"] });
			Assert.Equal("Morning run", ((Hashtable)job["Data"])["OfferName"]);
			Assert.Equal(10, company.getBusRoute(1).onlineId);
			Assert.Equal(10, roomData(room).busRoutes.Single().onlineId);
			// The eleventh is refused.
			Play.click(routes.offerJobButton);
			other.until(() => Play.dialogue("dlg_tooManyJobOffers_title") != null, "the offer refused");
			Play.answer("dlg_tooManyJobOffers_title", "buttonOkYes");

			// The offers page lists the company's offers and deletes one.
			openOnline<OnlineMenuOffersState>();
			UnityEngine.Transform list = Example.Scenes.field<UnityEngine.RectTransform>(Object.FindObjectOfType<CompanyOffersEntriesController>(), "entriesContainer");
			other.until(() => list.childCount == 10, "the offers listed");
			Assert.Equal("Morning run", rows<CompanyJobOfferEntry>(list, "offerNameText").Last());
			Play.click(Example.Scenes.field<UIButton>(list.GetChild(0).GetComponent<CompanyJobOfferEntry>(), "deleteButton"));
			other.until(() => list.childCount == 9, "the offer deleted");
			Assert.Equal(9, PhotonTestControl.jobs().Length);
			Assert.DoesNotContain(PhotonTestControl.jobs(), j => (string)((Hashtable)j["Data"])["OfferName"] == "Their job 0");
			other.Disconnect();

			// A friend's own company: the route page's offers of others, global and friends; the friend drives mine.
			startAs(friend, "Driver Busses", folder());
			Play.click(tablet.routeButton);
			routes = Object.FindObjectOfType<TabletMenuRouteState>();
			click(Example.Scenes.field<UIBusToggle>(routes, "offersToggle"));
			JobOfferEntriesController others = Example.Scenes.field<JobOfferEntriesController>(routes, "jobOffersController");
			// Read under a decimal comma, the offers' figures still parse.
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
			try { Play.until(() => offerRows(others).Length > 0, "the global offers"); }
			finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
			Assert.Equal(Enumerable.Range(1, 8).Select(i => "Their job " + i), offerRows(others));
			click(Example.Scenes.field<UIBusToggle>(others, "friendsToggle"));
			Play.until(() => offerRows(others).Length == 1, "the friends' offers");
			Assert.Equal(new[] { "Morning run" }, offerRows(others));
			click(Example.Scenes.field<UIToggle>(Example.Scenes.field<UnityEngine.RectTransform>(others, "listTransform").GetChild(0).GetComponent<JobOfferUIEntry>(), "listToggle"));
			Play.click(Example.Scenes.field<UIButton>(others, "driveButton"));
			Assert.Equal(10, Registry.Session.activeJobID);
			// The drive dialogue's Drive; a ticket sold (as the cashier books it); F2 finishes the drive and management's tick reports it.
			Drive.start(Drive.dialogue());
			company.earnTickMoney(12f, Company.TickData.Event.Ticket);
			Drive.finish();
			Play.until(() => PhotonTestControl.jobs().Last()["FinishedData"] != null, "the result reported");
			int earned = (int)((Hashtable)PhotonTestControl.jobs().Last()["FinishedData"])["MoneyChange"];
			Assert.True(earned > 0);

			// The offering company is paid on its next check, with the job-complete dialogue; the offer goes from the server.
			long money = roomData(room).money;
			startAs(me, "Offer Busses");
			JobFinishedDialogue finished = Example.Scenes.field<JobFinishedDialogue>(DialogueManager.inst, "_jobFinishedDialogue");
			Play.until(() => finished.gameObject.activeSelf, "the job-complete dialogue", 10 * 60);
			Play.click(Example.Scenes.field<UIButton>(finished, "okBtn"));
			Play.until(() => !company.isPerformingSyncedOperation(), "paid");
			Assert.Equal(money + earned, data.money);
			Assert.Equal(new[] { 10 }, data.completedJobIds);
			Assert.Equal(money + earned, roomData(room).money);
			Assert.DoesNotContain(PhotonTestControl.jobs(), j => (string)((Hashtable)j["Data"])["OfferName"] == "Morning run");
		});
	}

	[Fact]
	public void banRules()
	{
		run(() =>
		{
			string room = shared("Ban Busses");
			CSteamID lobby = invite();
			string theirs = folder();
			acceptAs(friend, theirs, lobby);
			Play.answer("dlg_joinedCompany_title", "buttonOkYes");
			Play.until(() => data.shareholders.Count == 2 && !company.isPerformingSyncedOperation(), "the friend a shareholder");
			Assert.Equal("", Play.errors());
			UnityEngine.Host.reset();

			// The owner's game bans the friend, and another player has joined meanwhile.
			Company.CompanyData changed = roomData(room);
			changed.shareholders.RemoveAll(h => h.steamID == friend);
			changed.banList.Add(new Company.CompanyData.SteamPlayerInfo { steamID = friend, knownName = "Friend1" });
			changed.shareholders.Add(new Company.CompanyData.SteamPlayerInfo { steamID = stranger, knownName = "Friend2" });
			OtherGame owner = new OtherGame(me, room, 1);
			owner.upload(changed);
			owner.Disconnect();

			// The friend's main menu learns of the ban from the room: its card tells and deletes the save.
			setUser(friend);
			Play.start(theirs);
			Play.answer("dlg_joinFailed_title", "buttonOkYes");
			Assert.False(BUSSaveGamesManager.existsSave("Ban Busses"));

			// The owner leaves: the next shareholder owns the company.
			startAs(me, "Ban Busses");
			openOnline<OnlineMenuShareholderState>();
			Play.wait(1);
			Play.click(rowButton("Player", "banButton"));
			Play.answer("dlg_leaveCompany_title", "buttonOkYes");
			Play.until(() => UnityEngine.Application.loadedLevelName == Example.Scenes.mainMenu, "the main menu");
			Assert.Equal(stranger, roomData(room).owner);
			Assert.Equal(new[] { stranger }, roomData(room).shareholders.Select(h => h.steamID));
			Assert.False(BUSSaveGamesManager.existsSave("Ban Busses"));
		});
	}

	[Fact]
	public void anInviteWithoutLobbyDataFails()
	{
		// Steam starts the game with the accepted invite on its command line: that lobby gives no data, so after 10 s the join fails.
		string data = Play.newData();
		try
		{
			var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example.exe") + "\" --data \"" + data + "\" --frames 1500 +connect_lobby 42")
			{
				UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(Path.GetDirectoryName(UnityEngine.Host.resourcesPath)),
			};
			using (var p = System.Diagnostics.Process.Start(psi))
			{
				string log = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.Contains("Joining lobby 42", log);
				Assert.Contains("Lobby data did not arrive after 10 seconds, aborting join!", log);
				Assert.Contains("Host: dialogue open: dlg_joinFailed_title", log);
			}
		}
		finally
		{
			if (Directory.Exists(data)) Directory.Delete(data, true);
		}
	}

	/// <summary>The texts of the list's rows, in order.</summary>
	static string[] rows<T>(UnityEngine.Transform list, string text) where T : UnityEngine.Component
	{
		return Enumerable.Range(0, list.childCount).Select(i => Example.Scenes.field<UnityEngine.UI.Text>(list.GetChild(i).GetComponent<T>(), text).text).ToArray();
	}

	[Fact]
	public void chatAndChangelog()
	{
		run(() =>
		{
			string room = shared("Chat Busses");
			// The other shareholder's game has joined (its changelog line) and filled the board to its 200 lines.
			OtherGame other = new OtherGame(friend, room);
			Company.CompanyData theirs = roomData(room);
			theirs.shareholders.Add(new Company.CompanyData.SteamPlayerInfo { steamID = friend, knownName = "Friend" });
			var joined = new CompanyChangelog.JoinedCompany();
			typeof(CompanyChangelog.Entry).GetField("actorSteamID", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(joined, friend);
			theirs.changelogLines.Add(joined);
			theirs.blackboardLines.AddRange(Enumerable.Range(0, 200).Select(i => new Company.CompanyData.BlackboardLine { steamID = friend, message = "line " + i }));
			other.upload(theirs);
			other.alive(1);

			OnlineMenuChatState chat = openOnline<OnlineMenuChatState>();
			post("\n");
			other.alive(1);
			Assert.Equal("line 199", data.blackboardLines.Last().message);
			post("hello");
			other.alive(1);
			Assert.Equal(200, data.blackboardLines.Count);
			Assert.Equal("line 1", data.blackboardLines[0].message);
			Assert.Equal(me, data.blackboardLines.Last().steamID);
			Assert.Equal("hello", roomData(room).blackboardLines.Last().message);
			Assert.Contains((byte)NetworkManager.EventCode.CompanySaved, other.events);
			UnityEngine.Transform board = Example.Scenes.field<UnityEngine.Transform>(chat, "billboardListTransform");
			Assert.Equal(new[] { "Friend", "Player" }, new[] { 0, 199 }.Select(i => rows<ChatUIEntry>(board, "steamNameText")[i]));
			Assert.Equal("hello", rows<ChatUIEntry>(board, "messageText").Last());

			// The changelog page lists the company's entries with the Steam names (the other's last known one).
			Play.click(find<StateButton>("OnlineMenuChangelogStateButton"));
			OnlineMenuChangelogState changelog = Object.FindObjectOfType<OnlineMenuChangelogState>();
			Assert.Equal(new[] { "Player changelog_joinedCompany", "Friend changelog_joinedCompany" },
				rows<ChangelogUIEntry>(Example.Scenes.field<UnityEngine.Transform>(changelog, "changelogListTransform"), "logText"));
		});
	}

	[Fact]
	public void lockRules()
	{
		run(() =>
		{
			string room = shared("Lock Busses");
			OtherGame other = new OtherGame(friend, room);
			other.alive(1);
			openOnline<OnlineMenuChatState>();
			// Actors 2 and 1 claim the lock at once: both settle on the lowest actor, so the post runs at once.
			other.hold();
			post("first");
			other.alive(1);
			Assert.Equal(new[] { "first" }, data.blackboardLines.Select(l => l.message));
			Assert.Equal(-1, other.locker);

			// A holder that stays alive keeps the lock; after 10 s the operation stops waiting (and goes on, as the code does).
			other.hold();
			other.alive(1);
			post("second");
			other.alive(8);
			Assert.Single(data.blackboardLines);
			other.alive(3);
			Assert.Equal(2, data.blackboardLines.Count);
			Assert.Equal(1, Play.log.RemoveAll(l => l == "Error: Acquiring the lock for this synced operation took too long! Aborting."));

			// A holder that goes silent loses the lock about 2 s later.
			other.hold();
			other.alive(1);
			post("third");
			Play.wait(1);
			Assert.Equal(2, data.blackboardLines.Count);
			Play.wait(3);
			Assert.Equal("third", data.blackboardLines.Last().message);
		});
	}
}
