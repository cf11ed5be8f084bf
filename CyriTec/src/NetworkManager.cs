/*
 * Keeps one Photon load-balancing connection for a shared company. It joins the company's room,
 * stores the company as a compressed room property, coordinates a lock among the room's peers
 * through LockUpdate events stamped with a scalar clock, and sends job-offer web RPCs. onAwake
 * starts three coroutines. One pumps the client every 0.1 s, one rejoins the stored company room
 * and one broadcasts lock heartbeats. Incoming events pass through notifyListeners, which updates
 * the lock table and shareholder timestamps before forwarding them. A synced change runs
 * lockAndUpdateCompanyWithServerData first, then uploadCompanyData, which also frees the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Being a friend of the Company singleton lets this class reach Company members through
/// instance&lt;NetworkManager&gt;(this), such as setCompanyData, getBusRoute and
/// updateCompanyWithServerData.
/// </summary>
public class NetworkManager : GARRETRAFriendSingleton<NetworkManager>, GARRETRAFriendSingleton<Company>.Friend
{
    /// <summary>
    /// Created in onAwake and used by nearly every member, so nothing here may be called before
    /// onAwake has run.
    /// </summary>
    private PhotonClient lbClient;

    /// <summary>
    /// Room property key holding the compressed company data; a new room starts it as a 1-byte
    /// placeholder array.
    /// </summary>
    public const string roomPropertyCompanyData = "companyData";

    public const string JOB_WEBHOOK_NAME = "webhook_jobs.php";
    /// <summary>
    /// Shared room entered only to send job queries when no company room is joined; it is joined
    /// with PlayerTtl 0 and left with willReturnLater false.
    /// </summary>
    private const string JOB_QUERY_ROOM = "JobQueryRoom";

    public static bool printDebugMessages = true;

    private IEnumerator _serviceRoutine;
    private IEnumerator _reconnectionRoutine;
    private IEnumerator _lockUpdateRoutine;
    /// <summary>
    /// True while this manager joined JOB_QUERY_ROOM on its own for a job request, so the reply
    /// handler knows to leave it again.
    /// </summary>
    private bool _joinedQueryRoom;

    public class OnlineJobOffer
    {
        public int jobId;
        public string offerName;
        public int[] busStops;
        public bool reverseRoute;
        public string routeName;

        public bool isFinished;
        public int routeMoney;
        public int routeRep;
        public float repPercent;
        public float finishDuration;
    }

    public class CreateJobOfferRequest
    {
        public int routeID;
        public bool friendsOnly;
        public string offerName;
        public bool reverseRoute;
    }

    /// <summary>
    /// Job-list callbacks are kept in a local delegate and invoked by jobViewsReceived; the
    /// deleted, save-finished and left-room callbacks below are forwarded to lbClient instead.
    /// </summary>
    public void registerJobOfferReceivedCallback(Action<List<OnlineJobOffer>> callback)
    {
        _jobOfferReceivedCallback += callback;
    }

    public void unregisterJobOfferReceivedCallback(Action<List<OnlineJobOffer>> callback)
    {
        _jobOfferReceivedCallback -= callback;
    }

    public void registerJobDeletedCallback(Action c)
    {
        lbClient.registerJobDeletedCallback(c);
    }

    public void unregisterJobDeletedCallback(Action c)
    {
        lbClient.unregisterJobDeletedCallback(c);
    }

    public void registerSaveFinishedCallback(Action c)
    {
        lbClient.registerSaveFinishedCallback(c);
    }

    public void unregisterSaveFinishedCallback(Action c)
    {
        lbClient.unregisterSaveFinishedCallback(c);
    }

    public void registerJoinedRoomCallback(Action<string> c)
    {
        _joinedRoomCallback += c;
    }

    public void unregisterJoinedRoomCallback(Action<string> c)
    {
        _joinedRoomCallback -= c;
    }

    public void registerLeftRoomCallback(Action c)
    {
        lbClient.registerLeftRoomCallback(c);
    }

    public void unregisterLeftRoomCallback(Action c)
    {
        lbClient.unregisterLeftRoomCallback(c);
    }

    /// <summary>
    /// Set by reconnectionRoutine and cleared in onRoomJoinedAfterReconnect, so only one reconnect
    /// attempt runs at a time.
    /// </summary>
    private bool _reconnecting;
    /// <summary>
    /// True for the whole run of waitForConnAndJoinCreateRoom; reconnectionRoutine skips its pass
    /// while it is set.
    /// </summary>
    private bool _connecting;
    private bool _retrievingJobOffers;

    /// <summary>
    /// Scalar clock of the lock protocol. It rises on every acquire and free, and it jumps to the
    /// largest clock seen in an incoming LockUpdate.
    /// </summary>
    private int _localClock;

    /// <summary>
    /// Frame number of the last room-to-company copy; -1 lets the first call through.
    /// </summary>
    private int _lastOverrideCompanyWithOnlineFrameCount = -1;

    /// <summary>
    /// Maps a shareholder's Steam ID to the local time its last LockUpdate arrived, which acts as a
    /// liveness record.
    /// </summary>
    private Dictionary<ulong, System.DateTime> _shareholderTimestamps =
        new Dictionary<ulong, System.DateTime>(32);

    public Dictionary<ulong, System.DateTime> getShareholderTimestamps()
    {
        return _shareholderTimestamps;
    }

    /// <summary>
    /// The local player always counts as seen now. A Steam ID never heard from gives
    /// default(DateTime), because TryGetValue writes the default into retVal on a miss.
    /// </summary>
    public System.DateTime lastSeen(ulong steamID)
    {
        if (steamID == GARRETRASingleton<SteamManager>.inst.getSteamID())
        {
            return SteamManager.getCurrentSteamTime();
        }

        System.DateTime retVal;
        _shareholderTimestamps.TryGetValue(steamID, out retVal);
        return retVal;
    }

    /// <summary>
    /// Company room and actor number stored by setCompanyConnectionData. reconnectionRoutine only
    /// rejoins when both are set: the name non-empty and the number not -1.
    /// </summary>
    private string _currentCompanyRoomName = string.Empty;
    private int _currentCompanyRoomActorNo = -1;

    /// <summary>
    /// Order matters: the client is configured and told to connect before the service coroutine
    /// starts, and only that coroutine's Service calls move the connection forward.
    /// </summary>
    protected override void onAwake()
    {
        base.onAwake();

        lbClient = new PhotonClient(this);
        lbClient.AppId = "YOUR_PHOTON_APP_ID";
        lbClient.AppVersion = "0.1";

        // The Steam ID is the Photon user id, so the CheckUserOnJoin option in room joins compares
        // players by Steam account.
        lbClient.UserId = GARRETRASingleton<SteamManager>.inst.getSteamID().ToString();
        lbClient.NickName = GARRETRASingleton<SteamManager>.inst.getSteamName();

        connect();

        _serviceRoutine = serviceLoadBalancingClient(.1f);
        StartCoroutine(_serviceRoutine);

        _reconnectionRoutine = reconnectionRoutine(.1f);
        StartCoroutine(_reconnectionRoutine);

        _lockUpdateRoutine = lockUpdateRoutine();
        StartCoroutine(_lockUpdateRoutine);
    }

    public ClientState getClientState()
    {
        return lbClient.State;
    }

    public void connect()
    {
        lbClient.ConnectToRegionMaster("eu");
    }

    public void disconnect()
    {
        if (lbClient.State == ClientState.Joined)
            leaveRoom();

        lbClient.Disconnect();
    }

    public Room getCurrentRoom()
    {
        return lbClient.CurrentRoom;
    }

    public int getCurrentActorNumberInRoom()
    {
        return lbClient.LocalPlayer.ID;
    }

    /// <summary>
    /// State Joined alone is not enough; CurrentRoom must also be set before room properties may be
    /// read.
    /// </summary>
    public bool isConnectedToPhotonRoom()
    {
        return lbClient.State == ClientState.Joined && (lbClient.CurrentRoom != null);
    }
    /// <summary>
    /// A client still talking to the name server counts as not connected here, even though
    /// IsConnected is true.
    /// </summary>
    public bool isConnectedOrConnectingToPhotonNetwork()
    {
        return lbClient.IsConnected && lbClient.State != ClientState.ConnectingToNameServer;
    }

    public bool isConnectingToPhotonRoom()
    {
        return _connecting;
    }

    /// <summary>
    /// An empty name reports failure at once by sending string.Empty to the joined-room callbacks,
    /// the same signal a failed join gives. Otherwise any join already in progress is stopped, so
    /// only one join coroutine ever runs.
    /// </summary>
    public void createOrJoinRoom(string roomName, int actorNumber = 0)
    {
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("Room name was empty, this must not happen");
            if (_joinedRoomCallback != null)
                _joinedRoomCallback(string.Empty);
            return;
        }

        if (_waitForConnAndJoinCreateRoom != null)
            StopCoroutine(_waitForConnAndJoinCreateRoom);

        _waitForConnAndJoinCreateRoom = waitForConnAndJoinCreateRoom(roomName, actorNumber);
        StartCoroutine(_waitForConnAndJoinCreateRoom);
    }

    /// <summary>
    /// forceAbandonRoom names a company room being left for good. If it differs from the current
    /// room the call aborts; if it matches, the room is left without the intent to return. Outside
    /// a room nothing happens.
    /// </summary>
    public void leaveRoom(string forceAbandonRoom = "")
    {
        bool willReturnLater = true;
        Room currentRoom = getCurrentRoom();
        if (currentRoom != null)
        {
            string currentRoomName = currentRoom.Name;
            if (!string.IsNullOrEmpty(forceAbandonRoom) && currentRoomName != forceAbandonRoom)
            {
                Debug.LogError(string.Format("Wanted to abandon room {0}, but we are currently in room {1}! Aborting.", forceAbandonRoom, currentRoomName));
                return;
            }
            // Example: leaving JOB_QUERY_ROOM, or leaveRoom("X") while in room X, passes false to
            // OpLeaveRoom; any other room passes true.
            if (currentRoomName == JOB_QUERY_ROOM || currentRoomName == forceAbandonRoom)
            {
                //this is a room that does not count as returning
                //also for company-rooms that are being abandoned for data merging!
                willReturnLater = false;
            }
            Debug.Log(string.Format("Leaving room {0} with willReturnLater = {1} (forceAbandon = {2})",
                currentRoomName, willReturnLater, !string.IsNullOrEmpty(forceAbandonRoom)));

            if (!lbClient.OpLeaveRoom(willReturnLater))
            {
                Debug.Log("Error occured when trying to leave room!");
            }
        }
    }

    public void leaveLobby()
    {
        lbClient.OpLeaveLobby();
    }

    /// <summary>
    /// Flow: leave any room and wait 1 s, connect unless already in the lobby, wait 1 s, then poll
    /// every 0.1 s until JoinedLobby. After that it joins or creates the room and polls again until
    /// joined. Every exit clears _connecting and calls the joined-room callbacks with the room name
    /// or with string.Empty on failure.
    /// </summary>
    private IEnumerator waitForConnAndJoinCreateRoom(string roomName, int actorNumber = 0)
    {
        _connecting = true;
        if (lbClient.State == ClientState.Joined)
        {
            Debug.Log(string.Format("Still connected to room {0}, leaving it.", getCurrentRoom() == null ? "NULL" : getCurrentRoom().Name));
            leaveRoom();

            yield return WaitForSecondsRT(1.0f);
        }

        if (lbClient.State != ClientState.JoinedLobby)
            connect();

        yield return WaitForSecondsRT(1.0f);

        int loopIterations = 0;
        // The counter resets on each retry, so a reconnect is issued after 21 polls, about 2.1 s
        // of waiting in the lobby loop, and again every 2.1 s after that.
        while (lbClient.State != ClientState.JoinedLobby)
        {
            if (loopIterations > 20)
            {
                Debug.Log("Attempting reconnect to Photon MasterServer");
                if (lbClient.State == ClientState.Joined)
                {
                    Debug.Log("Leaving room because we were in a room while reconnecting to master");
                    leaveRoom();
                }
                connect();
                loopIterations = 0;
            }
            loopIterations++;
            yield return WaitForSecondsRT(.1f);
        }

        RoomOptions options = new RoomOptions();
        options.IsOpen = true;
        options.IsVisible = true;
        options.MaxPlayers = 0;
        options.PlayerTtl = (roomName == JOB_QUERY_ROOM) ? 0 : int.MaxValue; //if we do manual leave, we probably want to return by default
        options.EmptyRoomTtl = 5 * 60 * 1000; //5 Minutes
        options.CheckUserOnJoin = true; //do not allow joining if already in room
        // The 1-byte array marks "no data uploaded yet"; getCompanyDataFromRoom only deserializes
        // arrays longer than 1 byte.
        options.CustomRoomProperties = new Hashtable();
        options.CustomRoomProperties.Add(roomPropertyCompanyData, new byte[1]);
        // An empty list shows no custom properties in the lobby listing.
        options.CustomRoomPropertiesForLobby = new string[] { };

        Debug.Log(string.Format("Joining {0}, actor {1}", roomName, actorNumber));
        lbClient.OpJoinOrCreateRoom(roomName, actorNumber, options, TypedLobby.Default);

        // Each poll waits 0.1 s. At poll 50, about 5 s, the join is retried with the other
        // actor-number mode, 0 becoming 1 and nonzero becoming 0. Past poll 100, about 10 s, it
        // gives up.
        int joinRoomIterations = 0;
        while (!isConnectedToPhotonRoom())
        {
            if (lbClient.State == ClientState.Disconnected)
            {
                Debug.Log("We were disconnected while trying to join the room!");
                _connecting = false;
                if (_joinedRoomCallback != null)
                    _joinedRoomCallback(string.Empty);
                yield break;
            }
            if (joinRoomIterations == 50)
            {
                if (actorNumber == 0)
                {
                    Debug.Log(string.Format("Fresh-joining room {0} failed, trying to re-join (the player was probably already in the room in the past).", roomName));
                    actorNumber = 1;
                }
                else
                {
                    Debug.LogWarning(string.Format("Re-joining room {0} failed!! Trying to fresh-join the room (maybe the player timed out in the meantime?).", roomName));
                    actorNumber = 0;
                }
                lbClient.OpJoinOrCreateRoom(roomName, actorNumber, options, TypedLobby.Default);
            }
            if (joinRoomIterations > 100)
            {
                Debug.Log("We were taking way too long to enter the room after OpJoinOrCreateRoom!");
                joinRoomIterations = 0;
                _connecting = false;
                if (_joinedRoomCallback != null)
                    _joinedRoomCallback(string.Empty);
                yield break;
            }

            joinRoomIterations++;
            yield return new WaitForSeconds(.1f);
        }
        Debug.Log(string.Format("Joined {0} [{1}]", roomName, getCurrentActorNumberInRoom()));
        _connecting = false;
        if (_joinedRoomCallback != null)
            _joinedRoomCallback(roomName);
    }

    private IEnumerator _waitForConnAndJoinCreateRoom;

    /// <summary>
    /// Unboxing cast used by jobViewsReceived; it throws unless each bus-stop element is a boxed
    /// int.
    /// </summary>
    private static System.Converter<object, int> toIntConverter = (x) => (int)x;

    private Action<List<OnlineJobOffer>> _jobOfferReceivedCallback;
    private Action<string> _joinedRoomCallback;

    /// <summary>
    /// Stamps the upload time, serializes and compresses the data into the room property, and
    /// optionally raises CompanySaved so peers reload it through notifyListeners. The lock is freed
    /// at the end even when companyData is null, which ends every synced operation.
    /// </summary>
    public void uploadCompanyData(Company.CompanyData companyData, bool sendPhotonEvent = true)
    {
        if (companyData != null)
        {
            companyData.lastUploadDate = SteamManager.getCurrentSteamTime();
            byte[] bytes = GARRETRASerializer.SerializeAndCompress(companyData);
            Hashtable hashtable = new Hashtable();
            hashtable.Add(roomPropertyCompanyData, bytes);

            // Only logs: the property is written whether or not the lock is held.
            if (!haveLock())
                Debug.LogWarning("Lost lock during save or lock was not acquired!");

            if (lbClient.CurrentRoom != null)
                lbClient.CurrentRoom.SetCustomProperties(hashtable);

            if (sendPhotonEvent)
                sendEventToPhoton(EventCode.CompanySaved);
        }
        else
        {
            Debug.LogWarning("CompanyData null, cannot upload!");
        }

        freeLock();
    }

    /// <summary>
    /// True only in a room and only when every lock-table entry names this client's company actor
    /// number as locker. An empty table counts as held. Example: entries {2: locker 2, 5: locker 2}
    /// give true for actor 2 and false for actor 5.
    /// </summary>
    public bool haveLock()
    {
        if (!isConnectedToPhotonRoom())
            return false;

        bool haveLock = true;
        List<int> keys = new List<int>(_lockTable.Keys);
        foreach (int key in keys)
        {
            haveLock &= _lockTable[key].lockerId == _currentCompanyRoomActorNo;
        }
        if (haveLock)
            return true;

        return false;
    }

    /// <summary>
    /// Claims the lock only when no locker is known. It sends with requireImmediateResponse so each
    /// peer that accepts the clock replies at once and the table fills in quickly.
    /// </summary>
    private void acquireLock()
    {
        if (_currentCompanyLock.lockerId == -1)
        {
            _currentCompanyLock.lockerId = _currentCompanyRoomActorNo;
            _currentCompanyLock.senderId = _currentCompanyRoomActorNo;
            sendLockUpdate(true);
        }
    }

    /// <summary>
    /// One reused instance; sendLockUpdate overwrites all its fields before every send.
    /// </summary>
    private LockUpdateInfo _tmpLockUpdateInfo = new LockUpdateInfo();

    /// <summary>
    /// This client's view of the shared lock: lockerId is the agreed holder, -1 for none, and
    /// senderId is its own actor number.
    /// </summary>
    private CompanyLockData _currentCompanyLock = new CompanyLockData();
    /// <summary>
    /// Keyed by sender actor number. Each entry records the locker that sender was last credited
    /// with and when its last update arrived; lockUpdateRoutine drops entries older than 2 s.
    /// </summary>
    private Dictionary<int, LockerEntry> _lockTable = new Dictionary<int, LockerEntry>();
    private List<int> _removeLockTableKeys = new List<int>();

    /// <summary>
    /// Payload key 0 carries the sender's Steam ID as a string and key 1 the compressed
    /// LockUpdateInfo; notifyListeners reads the same two keys on arrival.
    /// </summary>
    void sendLockUpdate(bool requireImmediateResponse)
    {
        _tmpLockUpdateInfo.lockerEntry = _currentCompanyLock;
        _tmpLockUpdateInfo.scalarClock = _localClock;
        _tmpLockUpdateInfo.requireImmediateResponse = requireImmediateResponse;
        sendEventToPhoton(NetworkManager.EventCode.LockUpdate,
                                    new Dictionary<byte, object>()
                                        {
                                            {0,GARRETRASingleton<SteamManager>.inst.getSteamID().ToString()},
                                            {1,GARRETRASerializer.SerializeAndCompress(_tmpLockUpdateInfo)}
                                        });
    }

    /// <summary>
    /// Clears the holder locally and in every table entry, then raises the clock. Peers take the
    /// higher clock through Max, so they accept this release and reset their own holder.
    /// </summary>
    private void freeLock()
    {
        if (!haveLock())
            Debug.LogWarning("Trying to free lock without having it acquired!");

        _currentCompanyLock.lockerId = -1;
        _currentCompanyLock.senderId = _currentCompanyRoomActorNo;
        foreach (int senderId in _lockTable.Keys)
        {
            _lockTable[senderId].lockerId = -1;
        }

        _localClock++;
        sendLockUpdate(false);
        Debug.Log("Freed lock, clock is " + _localClock);
    }

    public IEnumerator lockAndUpdateCompanyWithServerData()
    {
        // Callers yield on this coroutine, so the code after it runs once the lock is held and
        // room data is copied, or after the 10-second timeout.
        yield return StartCoroutine(waitForLockAndProceed());
    }

    /// <summary>
    /// Retries acquireLock every 0.5 s (scaled time) for up to 10 s of real time. On timeout it
    /// returns without raising the clock and without loading room data.
    /// </summary>
    private IEnumerator waitForLockAndProceed()
    {
        float lockAcquireStarted = Time.realtimeSinceStartup;
        while (!haveLock())
        {
            if (Time.realtimeSinceStartup > lockAcquireStarted + 10)
            {
                Debug.LogError("Acquiring the lock for this synced operation took too long! Aborting.");
                yield break;
            }
            acquireLock();
            yield return new WaitForSeconds(.5f);
        }

        // Raising the clock after winning makes this client's next updates outrank older ones.
        _localClock++;
        Debug.Log("Acquired lock, clock is " + _localClock);

        setCompanyDataFromRoom();
    }

    public void setCompanyDataFromRoom()
    {
        // At most one room-to-company copy runs per frame, so several synced operations in one
        // frame load the data only once.
        if (_lastOverrideCompanyWithOnlineFrameCount == Time.frameCount)
        {
            return;
        }
        _lastOverrideCompanyWithOnlineFrameCount = Time.frameCount;

        Company.CompanyData remoteCompanyData = getCompanyDataFromRoom();
        if (remoteCompanyData != null)
        {
            GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).setCompanyData(remoteCompanyData);
        }
    }

    /// <summary>
    /// Gives null outside a room and while the property still holds the 1-byte placeholder.
    /// </summary>
    public Company.CompanyData getCompanyDataFromRoom()
    {
        if (!isConnectedToPhotonRoom())
            return null;

        byte[] data = getCustomProperty<byte[]>(roomPropertyCompanyData);

        if (data.Length > 1)
        {
            return GARRETRASerializer.DeserializeCompressed<Company.CompanyData>(data);
        }

        return null;
    }

    /// <summary>
    /// Requires a current room; the raiseEvent flag is not read.
    /// </summary>
    public void setCustomProperty(string key, object value, bool raiseEvent = true)
    {
        Hashtable propertyData = new Hashtable();
        propertyData.Add(key, value);
        lbClient.CurrentRoom.SetCustomProperties(propertyData);
    }

    /// <summary>
    /// Requires a current room. A missing key gives null, and a value of another type throws
    /// InvalidCastException.
    /// </summary>
    public T getCustomProperty<T>(string key)
    {
        return (T)lbClient.CurrentRoom.CustomProperties[key];
    }

    /// <summary>
    /// Must be called with the company room and actor number before reconnectionRoutine or the lock
    /// code can use them; the actor number is the id this client puts into lock updates.
    /// </summary>
    public void setCompanyConnectionData(string roomName, int actorNo)
    {
        _currentCompanyRoomName = roomName;
        _currentCompanyRoomActorNo = actorNo;
    }

    public void createJobOffer(CreateJobOfferRequest req)
    {
        if (req != null)
            createJobOffer(req.routeID, req.friendsOnly, req.offerName, req.reverseRoute);
    }

    /// <summary>
    /// Route id of the reply handled last, read once by setOnlineIDForRoute.
    /// </summary>
    private int _lastRouteOfferedId = -1;
    private Queue<int> _pendingRouteOfferIds = new Queue<int>();

    /// <summary>
    /// Requires a current room, because the room name is sent as CompanyName. The stop ids are
    /// copied from the route, and any send failure leaves the queue unchanged.
    /// </summary>
    public void createJobOffer(int routeID, bool friendsOnly, string offerName, bool reverseRoute)
    {
        Hashtable req = new Hashtable();
        req.Add("Type", "Add");
        req.Add("AppId", lbClient.AppId);
        req.Add("Owner", GARRETRASingleton<SteamManager>.inst.getSteamID().ToString());
        req.Add("CompanyName", getCurrentRoom().Name);
        req.Add("FriendsOnly", friendsOnly);

        Company.CompanyData.RouteInfo routeInfo = GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).getBusRoute(routeID);
        Hashtable jobData = new Hashtable();
        jobData.Add("BusStops", routeInfo.route.ToArray());
        jobData.Add("RouteName", routeInfo.name);
        jobData.Add("OfferName", offerName);
        jobData.Add("ReverseRoute", reverseRoute);

        req.Add("Data", jobData);

        // A request that is not sent gets no reply. Replies come in the service call, so the
        // callback is registered after sending, once for the first pending request, and removes
        // itself after the last pending reply.
        if (!lbClient.OpWebRpc(JOB_WEBHOOK_NAME, req))
            return;
        if (_pendingRouteOfferIds.Count == 0)
            lbClient.registerJobCreatedCallback(jobWasCreated);

        // Each reply is written to the oldest route still waiting for its reply.
        _pendingRouteOfferIds.Enqueue(routeID);
    }


    /// <summary>
    /// Sends no callback of its own; replies go to handlers registered through
    /// registerJobDeletedCallback.
    /// </summary>
    public void deleteJobOffer(int jobID)
    {
        Hashtable req = new Hashtable();
        req.Add("Type", "Remove");
        req.Add("AppId", lbClient.AppId);
        req.Add("JobId", jobID);
        req.Add("CompanyName", getCurrentRoom().Name);

        lbClient.OpWebRpc(JOB_WEBHOOK_NAME, req);
    }

    /// <summary>
    /// Query online jobs.
    /// </summary>
    public void viewJobs(bool friendsOnly, bool companyOnly)
    {
        // Stays true until jobViewsReceived finishes, or until joining the query room fails.
        _retrievingJobOffers = true;
        StartCoroutine(waitForConnAndJoinQueryRoom(friendsOnly, companyOnly));
    }

    private IEnumerator waitForConnAndJoinQueryRoom(bool friendsOnly, bool companyOnly)
    {
        // Only a client outside any room with an unshared company joins the query room. A shared
        // company instead waits below until its own room is joined again.
        if (lbClient.State != ClientState.Joined && !GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).getCompanyData().isShared)
        {
            if (_waitForConnAndJoinCreateRoom != null)
                StopCoroutine(_waitForConnAndJoinCreateRoom);
            _waitForConnAndJoinCreateRoom = waitForConnAndJoinCreateRoom(JOB_QUERY_ROOM);
            yield return StartCoroutine(_waitForConnAndJoinCreateRoom);
            if (!isConnectedToPhotonRoom())
            {
                _retrievingJobOffers = false;
                yield break;
            }
            _joinedQueryRoom = true;
        }

        // Waits without limit; it ends only once some room is joined.
        while (lbClient.State != ClientState.Joined)
        {
            yield return WaitForSecondsRT(.1f);
        }

        Hashtable req = new Hashtable();
        req.Add("Type", "GetJobs");
        req.Add("AppId", lbClient.AppId);
        // In the query room no company name is sent, because that room belongs to no company.
        req.Add("CompanyName", _joinedQueryRoom ? string.Empty : getCurrentRoom().Name);

        // Example: friends [5, 7] give "5|7". A friends-only query with no friends sends "-1", and
        // a query without friendsOnly sends an empty string.
        string sFriendIDs = string.Empty;
        if (friendsOnly)
        {
            sFriendIDs = string.Empty;
            List<ulong> friendIDs = GARRETRASingleton<SteamManager>.inst.getSteamFriends();
            for (int i = 0; i < friendIDs.Count; i++)
            {
                sFriendIDs += friendIDs[i];
                if (i != friendIDs.Count - 1)
                    sFriendIDs += "|";
            }

            if (sFriendIDs == string.Empty)
                sFriendIDs = "-1";
        }

        req.Add("Friends", sFriendIDs);
        req.Add("MyCompanyOnly", companyOnly);

        // The handler is registered before sending because the reply arrives during a later
        // Service call.
        lbClient.registerJobViewRequestedCallback(jobViewsReceived);

        lbClient.OpWebRpc(JOB_WEBHOOK_NAME, req);
    }

    public void finishJob(int jobID,
                            int moneyChange,
                            int repGain,
                            float duration,
                            float repPerc)
    {
        StartCoroutine(waitForConnAndFinishJob(jobID, moneyChange, repGain, duration, repPerc));
    }

    /// <summary>
    /// Enters a room the same way as waitForConnAndJoinQueryRoom, but sets _joinedQueryRoom even
    /// when the join failed, then waits until some room is joined.
    /// </summary>
    private IEnumerator waitForConnAndFinishJob(int jobID,
                                            int moneyChange,
                                            int repGain,
                                            float duration,
                                            float repPerc)
    {
        if (lbClient.State != ClientState.Joined && !GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).getCompanyData().isShared)
        {
            if (_waitForConnAndJoinCreateRoom != null)
                StopCoroutine(_waitForConnAndJoinCreateRoom);
            _waitForConnAndJoinCreateRoom = waitForConnAndJoinCreateRoom(JOB_QUERY_ROOM);
            yield return StartCoroutine(_waitForConnAndJoinCreateRoom);
            _joinedQueryRoom = true;
        }

        while (lbClient.State != ClientState.Joined)
        {
            yield return WaitForSecondsRT(.1f);
        }
        
        Hashtable req = new Hashtable();
        req.Add("Type", "FinishedJob");
        req.Add("AppId", lbClient.AppId);
        req.Add("JobId", jobID);

        Hashtable finishedData = new Hashtable();
        finishedData.Add("MoneyChange", moneyChange);
        finishedData.Add("ReputationGain", repGain);
        // Floats go as invariant-culture strings, so 1.5 becomes "1.5" whatever the locale;
        // jobViewsReceived parses them back the same way.
        finishedData.Add("ReputationPercentage", repPerc.ToString(CultureInfo.InvariantCulture));
        finishedData.Add("Duration", duration.ToString(CultureInfo.InvariantCulture));

        req.Add("FinishedData", finishedData);

        lbClient.registerJobFinishedCallback(jobSuccessfullyFinished);

        lbClient.OpWebRpc(JOB_WEBHOOK_NAME, req);
    }

    /// <summary>
    /// Unregisters itself so each request is handled once, and leaves the query room only if this
    /// manager entered it for the request.
    /// </summary>
    private void jobSuccessfullyFinished()
    {
        lbClient.unregisterJobFinishedCallback(jobSuccessfullyFinished);

        if (_joinedQueryRoom)
        {
            leaveRoom();
            _joinedQueryRoom = false;
        }
    }

    /// <summary>
    /// Service sends queued operations and dispatches incoming events and replies. The catch keeps
    /// the loop alive, because an exception escaping a coroutine would end it for good.
    /// </summary>
    private IEnumerator serviceLoadBalancingClient(float waitTime)
    {
        while (true)
        {
            try
            {
                lbClient.Service();
            }
            catch (Exception e)
            {
                Debug.LogError("Exception in NetworkManager service routine!!!");
                Debug.LogException(e);
            }

            yield return WaitForSecondsRT(waitTime);
        }
    }

    //The game is relying on this to reconnect to the proper room when something went wrong on our end
    private IEnumerator reconnectionRoutine(float waitTime)
    {
        // Checks every waitTime (scaled). When a shared, loaded company has no room and no join is
        // running, it rejoins the stored room. A failed join clears _reconnecting through the
        // callback, so the next pass tries again.
        while (true)
        {
            if (GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this) != null && !GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).isCurrentlyLoading() && GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).getCompanyData().isShared)
            {
                if (!isConnectedToPhotonRoom() && !_reconnecting && !_connecting)
                {
                    //connected a shared company but there is something weird going on
                    Debug.Log("Reconnecting to network");
                    if (_currentCompanyRoomActorNo != -1 && _currentCompanyRoomName != string.Empty)
                    {
                        _reconnecting = true;
                        registerJoinedRoomCallback(onRoomJoinedAfterReconnect);
                        createOrJoinRoom(_currentCompanyRoomName,
                            _currentCompanyRoomActorNo);

                    }
                    else
                        Debug.Log(string.Format("Company {0} is shared but connection data is wrong! RoomName: {1} ActorNr: {2}",
                            GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).getCompanyData().name, _currentCompanyRoomName, _currentCompanyRoomActorNo));
                }
            }
            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Stops only the reconnect loop; the service and lock coroutines keep running.
    /// </summary>
    public void stopReconnectionRoutine()
    {
        if (_reconnectionRoutine != null)
            StopCoroutine(_reconnectionRoutine);
    }

    /// <summary>
    /// Heartbeat: every 0.5 s while the company is shared and online, entries silent for over 2 s
    /// are dropped and this client's lock view is broadcast. If a dropped sender held the lock, the
    /// lock is released locally. Otherwise it idles one frame at a time.
    /// </summary>
    private IEnumerator lockUpdateRoutine()
    {
        while (true)
        {
            while (GARRETRAFriendSingleton<Company>.inst != null && GARRETRAFriendSingleton<Company>.inst.isSharedAndOnline())
            {
                try
                {
                    _removeLockTableKeys.Clear();
                    // Expired keys are gathered first and removed after the loop, because changing
                    // the dictionary while enumerating it throws.
                    using (Dictionary<int, LockerEntry>.KeyCollection.Enumerator pos = _lockTable.Keys.GetEnumerator())
                    {
                        while (pos.MoveNext())
                        {
                            int sender = pos.Current;
                            if (SteamManager.getCurrentSteamTime() - _lockTable[sender].localTimeStamp
                                        > new System.TimeSpan(0, 0, 2))
                            {
                                _removeLockTableKeys.Add(sender);
                                if (_currentCompanyLock.lockerId == sender)
                                    _currentCompanyLock.lockerId = -1;
                            }
                        }
                    }
                    foreach (int sender in _removeLockTableKeys)
                    {
                        _lockTable.Remove(sender);
                    }

                    _currentCompanyLock.senderId = _currentCompanyRoomActorNo;
                    sendLockUpdate(false);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                yield return new WaitForSeconds(.5f);
            }
            //hold yield --> no company loaded
            yield return null;
        }
    }

    /// <summary>
    /// Runs once per reconnect attempt. After a successful join it reloads company data from the
    /// server, then blocks locking for a while so a stale lock view cannot be used at once.
    /// </summary>
    private void onRoomJoinedAfterReconnect(string roomName)
    {
        unregisterJoinedRoomCallback(onRoomJoinedAfterReconnect);
        _reconnecting = false;
        if (roomName != string.Empty)
        {
            GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).updateCompanyWithServerData();
            temporarilyDenyLocking();
        }
    }

    public void temporarilyDenyLocking()
    {
        // The entry's lockerId of -1 makes haveLock false. It lasts until lockUpdateRoutine drops
        // it about 2 s later, unless a lock update from that actor number overwrites it.
        _lockTable[_currentCompanyRoomActorNo + 1] = new LockerEntry
        {
            localTimeStamp = SteamManager.getCurrentSteamTime(),
            lockerId = -1,
        };
    }

    /// <summary>
    /// The reply is expected to hold "Jobs" as an object array of dictionaries; each offer is
    /// rebuilt from JobId (a string), JobData and an optional FinishedData.
    /// </summary>
    private void jobViewsReceived(Dictionary<string, object> jobs)
    {
        lbClient.unregisterJobViewRequestedCallback(jobViewsReceived);

        object[] list = (object[])jobs["Jobs"];

        List<OnlineJobOffer> jobOffers = new List<OnlineJobOffer>();

        foreach (Dictionary<string, object> o in list)
        {
            OnlineJobOffer offer = new OnlineJobOffer();

            int jobID = int.Parse((string)o["JobId"]);

            Dictionary<string, object> jobData = (Dictionary<string, object>)o["JobData"];
            object[] x = (object[])jobData["BusStops"];
            int[] busStops = Array.ConvertAll(x, toIntConverter);

            string routeName = (string)jobData["RouteName"];
            string offerName = (string)jobData["OfferName"];
            bool reverseRoute = (bool)jobData["ReverseRoute"];

            offer.offerName = offerName;
            offer.jobId = jobID;
            offer.busStops = busStops;
            offer.routeName = routeName;
            offer.reverseRoute = reverseRoute;

            // Without FinishedData an offer is unfinished, with money 0, reputation -1 and both
            // floats parsed from "0.0".
            offer.isFinished = false;
            {
                Dictionary<string, object> finishedData = (Dictionary<string, object>)o["FinishedData"];
                if (finishedData != null)
                    offer.isFinished = true;

                int routeMoney = 0;
                int routeRep = -1;
                string sRepPerc = "0.0";
                string sDuration = "0.0";
                if (finishedData != null)
                {
                    routeMoney = (int)finishedData["MoneyChange"];
                    routeRep = (int)finishedData["ReputationGain"];
                    sDuration = (string)finishedData["Duration"];
                    sRepPerc = (string)finishedData["ReputationPercentage"];
                }

                offer.routeMoney = routeMoney;
                offer.routeRep = routeRep;
                offer.finishDuration = float.Parse(sDuration, CultureInfo.InvariantCulture);
                offer.repPercent = float.Parse(sRepPerc, CultureInfo.InvariantCulture);
            }

            jobOffers.Add(offer);
        }

        // The query room is left before the callbacks run, and _retrievingJobOffers is cleared
        // only after they were queued.
        if (_joinedQueryRoom)
        {
            leaveRoom();
            _joinedQueryRoom = false;
        }

        if (_jobOfferReceivedCallback != null)
            GARRETRADelegateExecutor.Execute(_jobOfferReceivedCallback, jobOffers, false);
        _retrievingJobOffers = false;
    }

    public bool isRetrievingJobOffers()
    {
        return _retrievingJobOffers;
    }

    /// <summary>
    /// Replies are matched to requests in FIFO order. Example: offers for routes 4 then 9 give the
    /// first reply's id to route 4 and the second to route 9. The handler unregisters itself once
    /// the queue is empty.
    /// </summary>
    private void jobWasCreated(int jobOnlineId)
    {
        _lastRouteOfferedId = _pendingRouteOfferIds.Dequeue();
        if (_pendingRouteOfferIds.Count == 0)
            lbClient.unregisterJobCreatedCallback(jobWasCreated);
        StartCoroutine(setOnlineIDForRoute(jobOnlineId));
    }

    private IEnumerator setOnlineIDForRoute(int jobOnlineId)
    {
        // Copied before the first yield, because StartCoroutine runs this far at once; later
        // replies can then overwrite the field without changing this route.
        int routeId = _lastRouteOfferedId;
        // The id is written through Company.performSyncedOperation rather than set directly.
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).performSyncedOperation((() =>
        {
            GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).getBusRoute(routeId).onlineId = jobOnlineId;
        })));
    }

    /// <summary>
    /// These byte values are sent as Photon event codes, so every peer must use the same numbers;
    /// notifyListeners checks 1 and 6 itself.
    /// </summary>
    public enum EventCode : byte
    {
        CompanySaved = 1,
        PostedToChat = 2,
        ShareholderJoined = 3,
        LockUpdate = 6,
        TickCompleted = 7,
        RouteStateUpdated = 8,
        BusStateUpdated = 9,
        DriverStateUpdated = 10
    }

    public enum DataKey : byte
    {
        SteamID = 0
    }

    /// <summary>
    /// lockerId -1 means no holder and senderId is the actor number of the client that sent the
    /// update; the class is serialized into every lock message.
    /// </summary>
    [Serializable]
    public class CompanyLockData
    {
        public int lockerId = -1;
        public int senderId = -1;
    }

    [Serializable]
    public class LockerEntry
    {
        public System.DateTime localTimeStamp;
        public int lockerId = -1;
    }

    /// <summary>
    /// The serialized body of a LockUpdate; scalarClock decides whether receivers accept
    /// lockerEntry.
    /// </summary>
    [Serializable]
    public class LockUpdateInfo
    {
        public CompanyLockData lockerEntry;
        public int scalarClock;
        public bool requireImmediateResponse;
    }

    /// <summary>
    /// Outside a room the event is dropped and only logged. The third argument, true, asks for
    /// reliable delivery.
    /// </summary>
    public void sendEventToPhoton(EventCode eventCode, object eventData = null)
    {
        if (lbClient != null && lbClient.CurrentRoom != null)
        {
            lbClient.OpRaiseEvent(
                (byte)eventCode,
                eventData,
                true,
                RaiseEventOptions.Default);
        }
        else
        {
            Debug.Log(string.Format("Event {0} was not sent to photon because we are not in a room.", eventCode));
        }
    }

    private List<INetworkListener> networkListeners = new List<INetworkListener>();

    public void addListener(INetworkListener listener)
    {
        networkListeners.Add(listener);
    }

    public void removeListener(INetworkListener listener)
    {
        networkListeners.Remove(listener);
    }

    /// <summary>
    /// Handles the events this manager needs first, then forwards each event, unchanged, to every
    /// registered listener. Event 1 (CompanySaved) reloads company data from the server.
    /// </summary>
    public void notifyListeners(byte eventCode, Dictionary<byte, object> eventData = null)
    {
        if (eventCode == 1)
            GARRETRAFriendSingleton<Company>.instance<NetworkManager>(this).updateCompanyWithServerData();

        if (eventCode == (short)EventCode.LockUpdate)
        {
            // The dictionary stored under key 245 is read with the key 0/key 1 layout that
            // sendLockUpdate produces.
            Dictionary<byte, object> data = (Dictionary<byte, object>)eventData[245];

            object sendSR;
            // Any lock update counts as a sign of life from that shareholder, even one whose clock
            // is rejected below.
            if (data.TryGetValue(0, out sendSR))
            {
                _shareholderTimestamps[ulong.Parse((string)sendSR)] = SteamManager.getCurrentSteamTime();
            }

            LockUpdateInfo updateInfo = GARRETRASerializer.DeserializeCompressed<LockUpdateInfo>((byte[])data[1]);
            int lockerAID = updateInfo.lockerEntry.lockerId;
            int sender = updateInfo.lockerEntry.senderId;
            // After the Max, equality holds only when the incoming clock is at least the local
            // one. Example: local 5 with incoming 4 is ignored, while incoming 5 or 7 is accepted
            // and sets the local clock to 5 or 7.
            _localClock = Mathf.Max(updateInfo.scalarClock, _localClock);
            if (updateInfo.scalarClock == _localClock)
            {
                if (!_lockTable.ContainsKey(sender))
                    _lockTable.Add(sender, new LockerEntry());

                // A release resets the holder. Competing claims go to the lowest actor number, so
                // if actors 3 and 2 both claim, every peer settles on 2.
                if (lockerAID == -1)
                    _currentCompanyLock.lockerId = -1;
                else if (_currentCompanyLock.lockerId == -1 || lockerAID < _currentCompanyLock.lockerId)
                    _currentCompanyLock.lockerId = lockerAID;

                // The sender's entry is credited with this client's resulting holder, not simply
                // the sender's claim; haveLock needs every entry to agree.
                _lockTable[sender].lockerId = _currentCompanyLock.lockerId;

                _lockTable[sender].localTimeStamp = SteamManager.getCurrentSteamTime();
                // Answers acquire requests at once, without waiting for the next 0.5 s heartbeat.
                if (updateInfo.requireImmediateResponse)
                    sendLockUpdate(false);
            }
        }

        foreach (INetworkListener listener in networkListeners)
        {
            listener.OnEvent(eventCode, eventData);
        }
    }

    /// <summary>
    /// disconnect leaves any joined room first, then the peer's thread is stopped.
    /// </summary>
    void OnApplicationQuit()
    {
        disconnect();
        lbClient.loadBalancingPeer.StopThread();
    }

    protected override void onDestroy()
    {
        disconnect();
        lbClient.loadBalancingPeer.StopThread();
    }
}
