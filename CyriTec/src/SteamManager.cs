using System;
using UnityEngine;
using System.Collections;
using Steamworks;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// This monobehvaiour class is responsible for getting the current steam statistics, achievements and leader boards.
/// This class uses unitysteamworks wrapper scripts.
/// Before this works in the editor, please ensure steam is launched as well as steamapi.dll copied to the project directory.
/// </summary>
public class SteamManager : GARRETRASingleton<SteamManager>,
                            GARRETRAFriendSingleton<VoiceOverSystem>.Friend,
                            GARRETRAFriendSingleton<Company>.Friend,
                            GARRETRAFriendSingleton<NetworkManager>.Friend {
    #region static members
    //For invite steam call (also for architect, grrr)
    private const string _lobbyDataInvitor  = "invitor";
    private const string _lobbyDataRoomName = "roomName";
    public const uint firstDLC = 443430u;
    /// <summary>
    /// Official release date. For Launches only. Must be set to actual release date once the game is released.
    /// </summary>
    public static DateTime releaseDate { get; private set; }
    /// <summary>
    /// Those aren't really SteamLeaderboards, but more workarounds for the number rounding of leaderboard values. Should be fixed at a certain point. Used for statistics.
    /// </summary>
    public class SteamLeaderboard {
        public SteamLeaderboard_t leaderboardHandle;
        public List<Pair<CSteamID, int>> scores = new List<Pair<CSteamID, int>>();
    }
    #endregion

    private bool _leaderboardHandlesReady = false;
    private Dictionary<string, SteamLeaderboard_t> leaderboardHandles = new Dictionary<string, SteamLeaderboard_t>();

    private UInt64 _steamID;
    private CSteamID _createdLobbyID = CSteamID.Nil;
    private System.Collections.IEnumerator _waitForLobbyDataCo;

    /// <summary>
    /// Needs to be static for Steam Workshop workarounds.
    /// </summary>
    private static bool _initialized = false;

    // Invite
    private bool _isLobbyCreator = false;

    private bool _joiningCompanyThroughSteam = false;
    private string _companyToJoinName = string.Empty;

    private bool _duplicateSaveGameDialogueShowing = false;

    //Steam calldata
    private SteamAPIWarningMessageHook_t _warningMessageHook;

    private Callback<GameLobbyJoinRequested_t> _lobbyJoinRequestedCallback;
    private Callback<LobbyCreated_t> _lobbyCreatedCallback;
    private Callback<LobbyEnter_t> _lobbyEnteredCallback;
    private Callback<LobbyDataUpdate_t> _lobbyDataUpdateCallback;

    private CallResult<LeaderboardFindResult_t> _leaderboardFindResultCallback;
    private CallResult<LeaderboardScoresDownloaded_t> _globalLeaderboardDownloadedCallback;
    private CallResult<LeaderboardScoresDownloaded_t> _friendsLeaderboardDownloadedCallback;
    private CallResult<LeaderboardScoresDownloaded_t> _myScoreDownloadedCallback;
    private CallResult<LeaderboardScoreUploaded_t> _leaderboardUploadedCallback;
    //result pass through
    private Action<List<Triple<string, int, int>>> _postLeaderboardDownloadedCallback;
    private Action<int, int> _postScoreDownloadedCallback;

    #region Leaderboard1-Emergency Build!
    private int _biWeeklyEarningsScore = 0;
    private GregorianCalendar _gregCal;
    #endregion

    #region getters/setters
    public bool Initialized {
        get { return _initialized; }
        set { _initialized = value; }
    }

    public int BiWeeklyEarningsScore {
        get {
            return _biWeeklyEarningsScore;
        }
        set {
            _biWeeklyEarningsScore = value;
        }
    }

    public void registerLeaderboardReturnCallback(Action<List<Triple<string, int, int>>> returnLeaderboardCallback) {
        // Delegates are combined, so every registered listener gets every friends and global
        // download.
        _postLeaderboardDownloadedCallback += returnLeaderboardCallback;
    }

    public void unregisterLeaderboardReturnCallback(Action<List<Triple<string, int, int>>> returnLeaderboardCallback) {
        _postLeaderboardDownloadedCallback -= returnLeaderboardCallback;
    }

    public void registerScoreDownloadedCallback(Action<int, int> returnScoreCallback) {
        _postScoreDownloadedCallback += returnScoreCallback;
    }

    public void unregisterScoreDownloadedCallback(Action<int, int> returnScoreCallback) {
        _postScoreDownloadedCallback -= returnScoreCallback;
    }
    #endregion



    protected override void onAwake() {
        base.onAwake();

        //destroy duplicate instances
        if (inst != this) {
            Destroy(gameObject);
            return;
        }

        //steam is closed
        if (!SteamAPI.IsSteamRunning()) {
            Debug.LogWarning("There is no SteamClient running on this machine!");
            return;
        }


        //try to initialize steam api
        try {
            Initialized = SteamAPI.Init();

            if (Initialized) {
                Debug.Log("Steam is up and running! (User ID: " + SteamUser.GetSteamID() + ")");
            }
            else {
                Debug.LogError("Steam initialization failed!");
            }
        }
        catch (DllNotFoundException e) {
            Debug.LogError("Steam .dll not found: " + e.Message);
        }


        #region initialize member fields
        _warningMessageHook = new SteamAPIWarningMessageHook_t(WarningThrown);

        _gregCal = new GregorianCalendar();

        //make those static so all instances get the same start times for weekly leaderboards
        releaseDate = new DateTime(2016, 3, 2); //initialize release date
        // If the server clock is still before the release date, the month and week loops would add
        // no dated boards at all, so an earlier date is used to give them a range.
        if (getCurrentSteamTime() < releaseDate) {
            Debug.LogWarning("We are still before the official release, setting a fake release date.");
            releaseDate = new DateTime(2015, 8, 5);
        }

        SteamClient.SetWarningMessageHook(_warningMessageHook);

        _steamID = SteamUser.GetSteamID().m_SteamID;

        createCallbacks();
        #endregion

        #region initialize leaderboards
        List<Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>> leaderboardTriples = createLeaderboardTriples();
        StartCoroutine(retrieveLeaderboardHandles(leaderboardTriples));
        #endregion

        //make sure updates are received
        InvokeRepeating(slowUpdate, 0.2f);
    }

    private void OnDriveSessionStart() {
        // A drive session cancels any pending wait for invite data.
        abortWaitForLobbyData();
    }

    #region creationOfCallbacks
    private void createCallbacks() {
        createCallback(ref _lobbyCreatedCallback, handleLobbyCreated);
        createCallback(ref _lobbyEnteredCallback, handleLobbyEntered);
        createCallback(ref _lobbyDataUpdateCallback, handleLobbyDataUpdate);
        createCallback(ref _lobbyJoinRequestedCallback, handleLobbyJoinRequested);

        createCallResult(ref _leaderboardFindResultCallback, handleLeaderboardFind);
        createCallResult(ref _friendsLeaderboardDownloadedCallback, handleLeaderboardDownloaded);
        createCallResult(ref _globalLeaderboardDownloadedCallback, handleLeaderboardDownloaded);
        createCallResult(ref _myScoreDownloadedCallback, handleMyScoreDownloaded);
        createCallResult(ref _leaderboardUploadedCallback, handleLeaderboardUploaded);
    }

    public int getBiWeeklyWeekNumber() {
        // Boards cover two weeks, so an even week folds back onto the odd week before it. Week 14
        // gives 13 and the board "TopEarners_<year>_13_14"; week 13 stays 13, and week 1 stays 1.
        int simpleWeek = _gregCal.GetWeekOfYear(getCurrentSteamTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);

        if (simpleWeek % 2 == 0)
            simpleWeek = simpleWeek - 1;

        return simpleWeek;
    }

    public bool isJoiningCompany() {
        return _joiningCompanyThroughSteam;
    }

    public bool isShowingDuplicateSaveGameDialogue() {
        return _duplicateSaveGameDialogueShowing;
    }



    /// <summary>
    /// Create a callback in the normal way.
    /// </summary>
    /// <typeparam name="T">The type of the callback object.</typeparam>
    /// <param name="callback">The variable in which the resulting callback should be stored.</param>
    /// <param name="myFunc">The delegate that will be called from the normal callback call side.</param>
    private void createCallback<T>(ref Callback<T> callback, Callback<T>.DispatchDelegate myFunc) {
        callback = Callback<T>.Create(myFunc);
    }

    /// <summary>
    /// Create a callback, that calls back directly after a certain api call by steam.
    /// </summary>
    /// <typeparam name="T">The type of the callback object.</typeparam>
    /// <param name="callresult">The variable in which the resulting callback should be stored.</param>
    /// <param name="myFunc">The delegate that will be called from the api call done callback side.</param>
    private void createCallResult<T>(ref CallResult<T> callresult, CallResult<T>.APIDispatchDelegate myFunc) {
        callresult = CallResult<T>.Create(myFunc);
    }
    #endregion


    /// <summary>
    /// Callback function that is called, whenever a warning is thrown by Steam.
    /// This is pretty much a printf like debug output.
    /// </summary>
    /// <param name="nSeverity">The severity of the message.</param>
    /// <param name="pchDebugText">The message of the warning that was send by Steam.</param>
    private void WarningThrown(int nSeverity, System.Text.StringBuilder pchDebugText) {
        Debug.LogError(string.Concat("Steam: Error [Severity ", nSeverity, "]: ", pchDebugText));
    }

    /// <summary>
    /// Base function that is used by most managers. This returns the SteamID of the current user.
    /// </summary>
    /// <returns>The SteamID of the current user.</returns>
    public UInt64 getSteamID() {
        // The error is only logged; the cached ID is still returned, 0 if it was never set.
        if (!Initialized) {
            Debug.LogError("You are not connected to steam but try to access your SteamID!");
        }
        return _steamID;
    }

    public string getSteamNameForSteamID(UInt64 steamID, string nameIfUnknown = null) {
        string friendlyName = SteamFriends.GetFriendPersonaName(new CSteamID(steamID));
        // Steam reports "[unknown]" for users it has no name for. Those get the fallback, which is
        // null by default.
        if (friendlyName == "[unknown]")
            return nameIfUnknown;
        else
            return friendlyName;
    }

    public string getSteamName() {
        return SteamFriends.GetPersonaName();
    }

    public string getCurrentGameLanguage() {
        return SteamApps.GetCurrentGameLanguage();
    }

    public List<UInt64> getSteamFriends() {
        List<UInt64> friends = new List<UInt64>();
        // Only immediate friends are listed.
        for (int i = 0; i < SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate); i++) {
            CSteamID steamIDTemp = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
            friends.Add(steamIDTemp.m_SteamID);
        }
        return friends;
    }

    /// <summary>
    /// Resets all current Steam stats/achievements, fluff function for an option menu.
    /// </summary>
    public void resetAllStats() {
        SteamStatistics.resetAllStats(true);
    }

    public bool ownsGame(uint appID) {
        // App ID 0 always counts as owned.
        if (appID == 0)
            return true;

        return SteamApps.BIsSubscribedApp(new AppId_t(appID));
    }

    #region Leaderboards

    /// <summary>
    /// Retrieve information about the currently retrieved leaderboard.
    /// </summary>
    public void getLeaderboardHandle(string leaderboardName) {
        _leaderboardFindResultCallback.Set(SteamUserStats.FindLeaderboard(leaderboardName));
    }

    public void createLeaderboard(string leaderboardName, ELeaderboardSortMethod sortMethod, ELeaderboardDisplayType displayType) {
        _leaderboardFindResultCallback.Set(SteamUserStats.FindOrCreateLeaderboard(leaderboardName, sortMethod, displayType));
    }

    private void operationOnLeaderboards(Action operation) {
        StartCoroutine(operationOnLeaderboardsCo(operation));
    }

    private System.Collections.IEnumerator operationOnLeaderboardsCo(Action operation) {
        // Leaderboard requests made before all handles exist are held here. Otherwise the handle
        // lookups in the actions would find no entry.
        while (!_leaderboardHandlesReady) {
            yield return null;
        }
        if (operation != null) {
            GARRETRADelegateExecutor.Execute(operation, false, false);
        }
    }
    #endregion

    public void slowUpdate() {
        // Skipped while Steam is not initialized or no longer running.
        if (Initialized) {
            if (SteamAPI.IsSteamRunning()) {
                SteamAPI.RunCallbacks();
            }
        }
    }

    ///<summary>
    /// This function allows an external script to manually join a certain lobby -> for example theworkshopmanager when trying to connect to Steam friends
    ///</summary>
    ///<param name="lobby">Steam id of the lobby the user is supposed to join</param>
    public void manuallyJoinLobby(CSteamID lobby) {
        SteamMatchmaking.JoinLobby(lobby);
    }

    public void OnApplicationQuit() {
        shutdown();
    }

    /// <summary>
    /// Logout from steam and stop game.
    /// </summary>
    private void shutdown() {
        // Leaves the lobby this client created, if any, before Steam is shut down.
        SteamMatchmaking.LeaveLobby(_createdLobbyID);
        _isLobbyCreator = false;

        //SteamAPI warns when used in Unity editor after Unity 5.5.x, triggering a crash when pressing stop and play again afterwards, skip for now.
        if (Application.isEditor) {
            Debug.Log("Steam will not shut down in Editor mode, because that causes Unity to crash upon pressing play afterwards");
            return;
        }
        else {
            SteamAPI.Shutdown();
        }
    }

    #region steam workshop interaction (copied from RM_G/Steam)
    /// <summary>
    /// Called when clicked on Invite.
    /// </summary>
    public void onInviteButtonClicked() {
        abortWaitForLobbyData();

        // A new lobby gets its data later, in handleLobbyEntered once Steam reports the entry. An
        // existing lobby is reused and just gets its data refreshed.
        if (_createdLobbyID == CSteamID.Nil) {
            // No Lobby Created create new lobby, cache set lobby data upon return
            createNewInviteLobby();
        }
        else {
            setLobbyDataAndOpenOverlay(_createdLobbyID);
        }
    }

    public static DateTime getCurrentSteamTime() {
        // The error is only logged; Steam is still queried after it.
        if (!_initialized) {
            Debug.LogError("Steam manager is not initialized, steam time value is invalid!!");
        }

        // Server time is whole seconds since 1970-01-01 UTC. A value of 86400 gives 2 January
        // 1970, 00:00. The DateTime kind is left Unspecified.
        uint uTicks = SteamUtils.GetServerRealTime();
        DateTime fixedTime = new DateTime(1970, 1, 1, 0, 0, 0);
        // Add the time in seconds since the Epoch
        fixedTime = fixedTime.AddSeconds(uTicks);
        return fixedTime;
    }

    /// <summary>
    /// Creates a new invite lobby.
    /// </summary>
    private void createNewInviteLobby() {
        // Mark that this client created the lobby, so that when the lobby is created the client can send the Steam ID of the lobby to the invitees for them to join the session
        _isLobbyCreator = true;
        // In the editor the SteamLobby is only visible from Steam Friends, otherwise it is private
        ELobbyType type = Application.isEditor ? ELobbyType.k_ELobbyTypeFriendsOnly : ELobbyType.k_ELobbyTypePrivate;
        SteamMatchmaking.CreateLobby(type, Config.data.maxPlayersPerCompany);
    }
    #endregion

    private IEnumerator waitForRoomAndSetCompanyData(string expectedRoomName) {
        // Gives up after 10 seconds of game time. While Photon is still connecting the room is
        // checked every 0.1 s; a wrong room is re-checked every second until then.
        float abortTime = Time.time + 10f;
        while (true) {
            if (Time.time > abortTime) {
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_joinFailed_title, BUSLocaKeys.dlg_joinFailed_content);
                _joiningCompanyThroughSteam = false;
                yield break;
            }
            if (!GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).isConnectedToPhotonRoom()) {
                //wait until room is available before resetting savegame to room data
                yield return WaitForSecondsRT(0.1f);
            }
            else {
                string currentRoom = GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom() == null ? string.Empty : GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom().Name;
                if (currentRoom != expectedRoomName) {
                    Debug.LogError(string.Format("We expected to join room {0}, but actually joined {1} ", expectedRoomName, currentRoom));
                    yield return WaitForSecondsRT(1f);
                }
                else {
                    break; //while, phew...
                }
            }
        }

        Debug.Log("Creating savegame for new online company");
        Company.CompanyData cData = GARRETRASerializer.DeserializeCompressed<Company.CompanyData>(GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCustomProperty<byte[]>("companyData"));

        // Data that cannot be read is handled like a declined duplicate dialogue: the room is left
        // and the join flag cleared.
        if (cData == null) {
            Debug.LogError("Error deserializing company data! Aborting join."); // this should not happen under normal circumstances, so weird error dlg is fine
            handleSaveGameDuplicateDialogueInGame(DialogueResult.No, expectedRoomName);
            yield break;
        }

        string onlineCompanyName = cData.name;

        //close all tablet dialogues because we might have opened the the mail confirmation prior to joining another company
        if (GARRETRASingleton<DialogueManager>.inst) {
            GARRETRASingleton<DialogueManager>.inst.closeAllDialogues();
        }

        if (GARRETRAFriendSingleton<VoiceOverSystem>.instance<SteamManager>(this)) {
            GARRETRAFriendSingleton<VoiceOverSystem>.instance<SteamManager>(this).abortAllDialogs(int.MaxValue);
        }

        // A banned user gets the ban dialogue and leaves the room, the same way as declining.
        if (cData.isBanned(_steamID)) {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_joinFailed_title.localized, BUSLocaKeys.dlg_joinFailedBan_content_.localize(onlineCompanyName));
            handleSaveGameDuplicateDialogueInGame(DialogueResult.No, expectedRoomName);
        }
        else if (BUSSaveGamesManager.existsSave(onlineCompanyName)) {
            _duplicateSaveGameDialogueShowing = true;
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((DialogueResult res) => { handleSaveGameDuplicateDialogueInGame(res, expectedRoomName); }, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_saveGameDuplicate_title, BUSLocaKeys.dlg_saveGameDuplicate_content);
        }
        else {
            // not duplicate -> simply fade and then continue with creating the new full company
            saveNewCompanyDataIngame();                                //urgh! code duplication again
            // The route view is entered behind a fade out. The switch and the fade back in happen
            // in fadeBeforeSwitchToRouteState.
            GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(fadeBeforeSwitchToRouteState);
            GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 1f);
        }
    }

    private void handleSaveGameDuplicateDialogueInGame(DialogueResult res, string inviteeCompanyName) {
        _duplicateSaveGameDialogueShowing = false;

        if (res == DialogueResult.Yes) {
            //override the old company, where you are a shareholder saveGame with new company data
            saveNewCompanyDataIngame();
            GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(fadeBeforeSwitchToRouteState);
            GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 1f);
        }
        else if (res == DialogueResult.No || res == DialogueResult.Close) {
            GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).leaveRoom(inviteeCompanyName); //worth trying in any case to leave the company room

            _joiningCompanyThroughSteam = false;
        }
    }

    private void fadeBeforeSwitchToRouteState() {
        // Unregistered first so the next fade that finishes does not switch state again.
        GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(fadeBeforeSwitchToRouteState);
        TabletMenuStateMachine.inst.switchToState<TabletMenuRouteState>();
        GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 1f);
    }

    private void saveNewCompanyDataIngame() {
        // Order matters: the room's company data is applied first, then this user is added as
        // shareholder and the connection data set, and only then is the save written from the
        // updated company data.
        GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).setCompanyDataFromRoom();
        GARRETRAFriendSingleton<Company>.instance<SteamManager>(this).addMeToShareholders(true);

        GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).setCompanyConnectionData(GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom().Name, GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentActorNumberInRoom());
        createSaveGameForOnlineCompanyData(GARRETRAFriendSingleton<Company>.instance<SteamManager>(this).getCompanyData());

        //trigger connection check so we get all data from host -> load 3d models etc.
        GARRETRASingleton<GameSessionManager>.inst.getCompanyManagementController().startConnectionCheckRoutine();

        // Cleared only after the save is written, so createSaveGameForOnlineCompanyData still sees
        // the join flag set.
        _joiningCompanyThroughSteam = false;
    }

    private IEnumerator waitForRoomAndCreateSaveGame(string expectedRoom) {
        float abortTime = Time.time + 10f;
        while (true) {
            if (Time.time > abortTime) {
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_joinFailed_title, BUSLocaKeys.dlg_joinFailed_content);
                _joiningCompanyThroughSteam = false;
                yield break;
            }
            if (!GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).isConnectedToPhotonRoom()) {
                //wait until room is available before resetting savegame to room data
                yield return WaitForSecondsRT(0.1f);
            }
            else {
                string currentRoom = GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom() == null ? string.Empty : GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom().Name;
                if (currentRoom != expectedRoom) {
                    Debug.LogError(string.Format("We wanted to join room {0}, but actually joined {1}!", expectedRoom, currentRoom));
                    yield return WaitForSecondsRT(1f);
                }
                else {
                    break; //while, phew...
                }
            }
        }

        Debug.Log("Creating savegame after joining shared company");
        Company.CompanyData onlineCompData = GARRETRASerializer.DeserializeCompressed<Company.CompanyData>(GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCustomProperty<byte[]>("companyData"));

        // Kept in a field because the load after the duplicate dialogue uses this name.
        _companyToJoinName = onlineCompData.name;

        if (onlineCompData.isBanned(_steamID)) {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_joinFailed_title.localized, BUSLocaKeys.dlg_joinFailedBan_content_.localize(_companyToJoinName));
            handleSaveGameDuplicateDialogueMainMenu(DialogueResult.No);
        }
        else if (BUSSaveGamesManager.existsSave(_companyToJoinName)) {
            _duplicateSaveGameDialogueShowing = true;
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(handleSaveGameDuplicateDialogueMainMenu, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_saveGameDuplicate_title, BUSLocaKeys.dlg_saveGameDuplicate_content);
        }
        else {
            createSaveGameForOnlineCompanyDataAndLoad(onlineCompData);
        }
    }

    private void createSaveGameForOnlineCompanyDataAndLoad(Company.CompanyData compData) {
        createSaveGameForOnlineCompanyData(compData);
        // The save is written while the flag is still set, so it marks the main-menu load. The
        // flag is cleared before the game scene loads.
        _joiningCompanyThroughSteam = false;
        GARRETRASingleton<LevelSwitcher>.inst.loadGame(_companyToJoinName);
    }

    private void createSaveGameForOnlineCompanyData(Company.CompanyData compData) {
        CompanySaveGame newSaveGame = new CompanySaveGame(compData);
        newSaveGame.companyData = compData;
        // Room name and actor number identify this player's seat in the online company when the
        // save is loaded.
        newSaveGame.companyOnlineID = GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom().Name;
        newSaveGame.companyOnlineActorNr = GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentActorNumberInRoom();

        //must predefine as shareholder to show it will be included in draft company list
        if (GARRETRAFriendSingleton<Company>.instance<SteamManager>(this)) {
            GARRETRAFriendSingleton<Company>.instance<SteamManager>(this).addMeToShareholders(true);
        }

        BUSSaveGamesManager.saveToFile(newSaveGame);

        // Only a join in progress defers the joined dialogue to loading. Otherwise it is shown
        // here after half a second.
        if (_joiningCompanyThroughSteam) {
            //when coming from main menu, dlg is postponed to connectFreshJoinedCompanyWhenFinishedLoading
            Registry.loadingFreshJoinedCompanyFromMainMenu = true;
        }
        else {
            //when coming from credits, show back in game dlg
            StartCoroutine(showJoinedDialogueCo());
        }
    }

    private IEnumerator showJoinedDialogueCo() {
        yield return WaitForSecondsRT(0.5f);
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_joinedCompany_title, BUSLocaKeys.dlg_joinedCompany_content, GARRETRASingleton<DialogueManager>.inst.shareholderJoinedBanner);
    }

    /// <summary>
    /// Called by not-yet-in-game instance, when save game was duplicate of available online company
    /// </summary>
    /// <param name="res"></param>
    private void handleSaveGameDuplicateDialogueMainMenu(DialogueResult res) {
        _duplicateSaveGameDialogueShowing = false;

        if (res == DialogueResult.Yes) {
            //get sure we have company data from new joiner, overriding local savegame data
            Company.CompanyData rmData = GARRETRASerializer.DeserializeCompressed<Company.CompanyData>(GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCustomProperty<byte[]>("companyData"));
            createSaveGameForOnlineCompanyDataAndLoad(rmData);
        }
        else {
            // Leaves by the current room name if there is one, otherwise with an empty name.
            if (GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom() != null) {
                GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).leaveRoom(GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom().Name);
            }
            else {
                GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).leaveRoom(string.Empty);
            }
            
            _joiningCompanyThroughSteam = false;
        }
    }

    private IEnumerator exitCreditsAndJoinCompany(string recRoomID) {
        // Set first so the main-menu path is treated as a join in progress throughout.
        _joiningCompanyThroughSteam = true;
        if (Application.loadedLevelName == GARRETRASingleton<LevelSwitcher>.inst.getCreditsScene()) {
            GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu();
            // Waits until the credits scene has actually been replaced before joining the room.
            while (Application.loadedLevelName == GARRETRASingleton<LevelSwitcher>.inst.getCreditsScene()) {
                yield return null;
            }
        }

        GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).createOrJoinRoom(recRoomID, 0);
        StartCoroutine(waitForRoomAndCreateSaveGame(recRoomID));
    }

    /// <summary>
    /// This callback handles the creation of a lobby. This happens for both users that use the NetworkManager in the editor and users that have created a lobby from their game.
    /// This function's purpose is to gather the network info from a lobby and to query information from the photon network in order to update the player's info.
    /// </summary>
    /// <param name="create">The current lobby's create callback component</param>
    private void handleLobbyCreated(LobbyCreated_t create) {
        Debug.Log("Lobby created in steam network");
    }

    /// <summary>
    /// This callback handles the entering of a lobby, this is done when a lobby exists and this user is choosing to join that lobby.
    /// </summary>
    /// <param name="enter">The current lobby's enter callback component.</param>
    private void handleLobbyEntered(LobbyEnter_t enter) {
        // Since inviting (and joining) via steam is possible in any case in the meanwhile, abort wait for lobby data in any case, this does not solve already entered race condition however
        abortWaitForLobbyData();

        CSteamID lobby = new CSteamID(enter.m_ulSteamIDLobby);

        Debug.Log(string.Format("Lobby entered {0}", lobby));
        // Cleared on every entry. It only holds a lobby again when this client entered the lobby
        // it created itself.
        _createdLobbyID = CSteamID.Nil;

        // If this is the client the lobby that was entered is the lobby that this client created, thus, disregard the callback.
        if (_isLobbyCreator) {
            // As creator, the entered lobby is kept only if Steam lists this user as its owner.
            // The invite data is written and the overlay opened only then.
            if (SteamMatchmaking.GetLobbyOwner(lobby).m_SteamID != getSteamID()) {
                Debug.LogError("I am a lobby creator, but the lobby I joined is not owned by me! Leaving the lobby.");
                SteamMatchmaking.LeaveLobby(lobby);
            }
            else {
                _isLobbyCreator = false;
                _createdLobbyID = lobby;
                setLobbyDataAndOpenOverlay(lobby);
            }
            return;
        }
        // If this is the client the lobby that was entered wasn't the lobby this client created join the room of the host user
        // via the networkmanager which handles the necessary network updates in order to join the host in the photon room.
        if (GARRETRASingleton<GameSessionManager>.inst != null && GARRETRASingleton<GameSessionManager>.inst.isIngame()) {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_inviteWhileDriving_title, BUSLocaKeys.dlg_inviteWhileDriving_content);
            return;
        }

        // Kept in a field so abortWaitForLobbyData can stop it when another lobby is entered,
        // another invite is sent or a drive session starts.
        _waitForLobbyDataCo = waitForLobbyDataAndJoin(lobby);
        StartCoroutine(_waitForLobbyDataCo);
    }

    private void abortWaitForLobbyData() {
        if (_waitForLobbyDataCo != null) {
            Debug.Log("Aborting wait for lobby data.");
            StopCoroutine(_waitForLobbyDataCo);
            _waitForLobbyDataCo = null;
        }
    }

    private void setLobbyDataAndOpenOverlay(CSteamID lobby) {
        // The invitor is stored as the decimal ID string, which waitForLobbyDataAndJoin compares
        // against its own ID. The room name is read from the current Photon room, so a room must
        // be joined when this runs.
        SteamMatchmaking.SetLobbyData(lobby, _lobbyDataInvitor, getSteamID().ToString());
        SteamMatchmaking.SetLobbyData(lobby, _lobbyDataRoomName, GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom().Name);
        SteamFriends.ActivateGameOverlayInviteDialog(lobby);

        Debug.Log("Lobby data was set");
    }

    private IEnumerator waitForLobbyDataAndJoin(CSteamID lobbyID) {
        Debug.Log(string.Format("Waiting for lobby data in lobby {0}", lobbyID));
        int loopCount = 0;
        // Lobby data can arrive after the enter callback. Both keys are polled every 0.1 s, and
        // 100 tries gives the 10 seconds in the log.
        while (String.IsNullOrEmpty(SteamMatchmaking.GetLobbyData(lobbyID, _lobbyDataInvitor)) || String.IsNullOrEmpty(SteamMatchmaking.GetLobbyData(lobbyID, _lobbyDataRoomName))) {
            loopCount++;
            if (loopCount > 100) {
                Debug.LogWarning("Lobby data did not arrive after 10 seconds, aborting join!");
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_joinFailed_title, BUSLocaKeys.dlg_joinFailed_content);
                _waitForLobbyDataCo = null;
                yield break;
            }
            yield return WaitForSecondsRT(0.1f);
        }
        if (loopCount > 0) {
            Debug.Log(string.Format("Had to wait for {0} seconds for lobby data to be available.", loopCount * 0.1f));
        }
        string invitor = SteamMatchmaking.GetLobbyData(lobbyID, _lobbyDataInvitor);
        Debug.Log(string.Format("invitor: {0}", invitor));
        // The invitor also enters the lobby. If it sees its own ID here it is the host and has
        // nothing to join.
        if (invitor == getSteamID().ToString()) {
            _waitForLobbyDataCo = null;
            yield break;
        }

        string recRoomID = SteamMatchmaking.GetLobbyData(lobbyID, _lobbyDataRoomName);
        Debug.Log(string.Format("Received room identifier: {0}", recRoomID));

        // The lobby only carries the invite data. Once the room name is read it is left again.
        SteamMatchmaking.LeaveLobby(lobbyID);

        // Already sitting in the invited room: no rejoin, only the joined dialogue and the route
        // view.
        if (GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this) != null && GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom() != null && GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).getCurrentRoom().Name == recRoomID) {
            Debug.Log(string.Format("I am already in room {0}, no need to re-join the company.", recRoomID));
            if (GARRETRASingleton<DialogueManager>.inst) {
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_joinedCompany_title, BUSLocaKeys.dlg_joinedCompany_content);
            }
            if (TabletMenuStateMachine.inst) {
                TabletMenuStateMachine.inst.switchToState<TabletMenuRouteState>();
            }
            _waitForLobbyDataCo = null;
            yield break;
        }


        // While in a game scene the current shared company is saved before switching rooms. From
        // the main menu or credits the switch goes through exitCreditsAndJoinCompany instead.
        if (Application.loadedLevelName != GARRETRASingleton<LevelSwitcher>.inst.getMainMenuSene() && Application.loadedLevelName != GARRETRASingleton<LevelSwitcher>.inst.getCreditsScene()) {
            //saving old savegame if company was already initialized
            if (GARRETRAFriendSingleton<Company>.instance<SteamManager>(this).getCompanyData().isShared) {
                Debug.Log("Saving previous online company data before proceeding with new joined online company");
                GARRETRAFriendSingleton<Company>.instance<SteamManager>(this).save(true, true);
            }

            // Set before joining so that createSaveGameForOnlineCompanyData later sees a join in
            // progress.
            _joiningCompanyThroughSteam = true;
            GARRETRAFriendSingleton<NetworkManager>.instance<SteamManager>(this).createOrJoinRoom(recRoomID, 0);
            StartCoroutine(waitForRoomAndSetCompanyData(recRoomID));
        }
        else {
            StartCoroutine(exitCreditsAndJoinCompany(recRoomID));
        }

        _waitForLobbyDataCo = null;
    }

    /// <summary>
    /// This function is called whenever lobby data is updated. LobbyData is data that is used to exchange relevant network information with the Steam network.
    /// </summary>
    /// <param name="update">The current lobby's enter callback component.</param>
    private void handleLobbyDataUpdate(LobbyDataUpdate_t update) {
        Debug.Log("Lobby was updated");
    }

    /// <summary>
    /// This function is called when a user is trying to join a lobby via the invite.
    /// </summary>
    /// <param name="joinRequest">The current lobby's join request information.</param>
    private void handleLobbyJoinRequested(GameLobbyJoinRequested_t joinRequest) {
        // Accepting an invite joins the lobby. The actual company join then follows from
        // handleLobbyEntered.
        SteamMatchmaking.JoinLobby(joinRequest.m_steamIDLobby);
    }

    #region Misc Workshop

    /// <summary>
    /// Get the current user's score on the selected leaderboard using this line.
    /// The score will exist in the downloaded leaderboard entries.
    /// </summary>
    public void getMyScore(string leaderboardName) {
        Action currentScoreDownload = () => {
            SteamLeaderboard_t leaderboardHandle;
            // An unknown board name is logged and the request is dropped, so no score callback
            // fires for it.
            if (!leaderboardHandles.TryGetValue(leaderboardName, out leaderboardHandle)) {
                Debug.LogError(string.Format("LeaderboardHandle for board {0} does not exist!", leaderboardName));
                return;
            }

            // "Around user" with the range 0..0 asks for just the current user's own row.
            _myScoreDownloadedCallback.Set(SteamUserStats.DownloadLeaderboardEntries(leaderboardHandle, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0));
        };

        operationOnLeaderboards(currentScoreDownload);
    }

    /// <summary>
    /// Download only the leaderboard that consists of the current user's friends.
    /// The leaderboard can be retrieved in a callback using the retrieveLeaderboardData(string,int) method.
    /// </summary>
    public void downloadFriendsLeaderboard(string leaderboardName, int rangeStart = 0, int rangeEnd = int.MaxValue) {
        Action downloadFriendsLeaderboardCo = () => {
            // A pending friends download is cancelled so its late result does not reach listeners
            // after the newer request.
            if (_friendsLeaderboardDownloadedCallback.IsActive()) {
                _friendsLeaderboardDownloadedCallback.Cancel();
            }
            _friendsLeaderboardDownloadedCallback.Set(SteamUserStats.DownloadLeaderboardEntries(leaderboardHandles[leaderboardName], ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, rangeStart, rangeEnd));
        };

        operationOnLeaderboards(downloadFriendsLeaderboardCo);
    }

    /// <summary>
    /// Downloads the entire global leaderboard.
    /// The leaderboard can be retrieved in a callback using the retrieveLeaderboardData(string,int) method.
    /// </summary>
    public void downloadGlobalLeaderboard(string leaderboardName, int rangeStart = 0, int rangeEnd = int.MaxValue, ELeaderboardDataRequest dataRequestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser) {
        Action downloadGlobalLeaderboardCo = () => {
            if (_globalLeaderboardDownloadedCallback.IsActive()) {
                _globalLeaderboardDownloadedCallback.Cancel();
            }
            _globalLeaderboardDownloadedCallback.Set(SteamUserStats.DownloadLeaderboardEntries(leaderboardHandles[leaderboardName], dataRequestType, rangeStart, rangeEnd));
        };

        operationOnLeaderboards(downloadGlobalLeaderboardCo);
    }

    public void downloadGlobalBiWeeklyTopEarnersLeaderboard(int rangeStart = 0, int rangeEnd = int.MaxValue, ELeaderboardDataRequest requestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser) {
        Action downloadGlobalLeaderboardCo = () => {
            int week = getBiWeeklyWeekNumber();
            // The board name must match the one built in addTopEarnersTriples, for example
            // "TopEarners_2016_13_14".
            _globalLeaderboardDownloadedCallback.Set(SteamUserStats.DownloadLeaderboardEntries(leaderboardHandles["TopEarners_" + getCurrentSteamTime().Year + "_" + week + "_" + (week + 1)], requestType, rangeStart, rangeEnd));
        };

        operationOnLeaderboards(downloadGlobalLeaderboardCo);
    }

    public void downloadFriendsBiWeeklyTopEarnersLeaderboard(int rangeStart = 0, int rangeEnd = int.MaxValue) {
        Action downloadFriendsLeaderboardCo = () => {
            int week = getBiWeeklyWeekNumber();
            _friendsLeaderboardDownloadedCallback.Set(SteamUserStats.DownloadLeaderboardEntries(leaderboardHandles["TopEarners_" + getCurrentSteamTime().Year + "_" + week + "_" + (week + 1)], ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, rangeStart, rangeEnd));
        };

        operationOnLeaderboards(downloadFriendsLeaderboardCo);
    }

    /// <summary>
    /// Attempts to post the score to the given leaderboard.
    /// The leaderboard is overridden if the score is higher than the existing score.
    /// </summary>
    public void postScoreToLeaderboard(string leaderboardName, int score) {
        Action postScoreCo = () => {
            // KeepBest keeps the stored score unless the new one ranks better under the board's
            // sort method. For the time boards, which sort ascending, that means a lower value.
            _leaderboardUploadedCallback.Set(SteamUserStats.UploadLeaderboardScore(leaderboardHandles[leaderboardName], ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0));
        };

        operationOnLeaderboards(postScoreCo);
    }

    private IEnumerator retrieveLeaderboardHandles(List<Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>> leaderboardTriples) {
        // Handles are looked up one at a time because every lookup shares the single
        // _leaderboardFindResultCallback. Setting it again while a lookup is pending would replace
        // the first one.
        _leaderboardHandlesReady = false;
        yield return new WaitForEndOfFrame();

        foreach (Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType> leaderboardTriple in leaderboardTriples) {
            createLeaderboard(leaderboardTriple.first, leaderboardTriple.second, leaderboardTriple.third);
            // Stays active until Steam answers and handleLeaderboardFind has stored the handle.
            while (_leaderboardFindResultCallback.IsActive()) {
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }
        // From here on, operations queued through operationOnLeaderboards run. Before this they
        // only wait.
        _leaderboardHandlesReady = true;

        // Fetches this user's score on the current two-week board once at startup to fill
        // BiWeeklyEarningsScore.
        registerScoreDownloadedCallback(handleMyBiWeeklyEarningsScoreDownloaded);
        getMyScore("TopEarners_" + getCurrentSteamTime().Year + "_" + getBiWeeklyWeekNumber() + "_" + (getBiWeeklyWeekNumber() + 1));
    }

    private List<Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>> createLeaderboardTriples() {
        List<Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>> list = new List<Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>>();
        // The two time boards sort ascending, so the fastest time in milliseconds ranks first. The
        // money boards sort descending.
        list.Add(new Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>("BusRace", ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds));
        list.Add(new Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>("ParcourDrive", ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds));
        list.Add(new Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>("RichestPlayers_mp", ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));
        list.Add(new Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>("RichestPlayers_sp", ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));

        addStartupsTriples(ref list);
        addTopEarnersTriples(ref list);

        return list;
    }

    private void addStartupsTriples(ref List<Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>> triplesList) {
        int currentMonth, currentYear;
        currentMonth = getCurrentSteamTime().Month;
        currentYear = getCurrentSteamTime().Year;
        // Adds a single-player and a multiplayer board for every month from the current month back
        // to the release month, inclusive. With March 2016 now and an August 2015 release that is
        // 8 months, so 16 boards.
        while ((currentYear > releaseDate.Year) || (currentYear == releaseDate.Year && currentMonth >= releaseDate.Month)) {
            triplesList.Add(new Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>("Startups_" + currentYear + "_" + currentMonth + "_sp", ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));
            triplesList.Add(new Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>("Startups_" + currentYear + "_" + currentMonth + "_mp", ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));
            // Months run 12 down to 1; reaching 0 steps into December of the previous year.
            currentMonth--;
            if (currentMonth == 0) {
                currentMonth = 12;
                currentYear--;
            }
        }
    }

    private void addTopEarnersTriples(ref List<Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>> triplesList) {
        Int32 maxYear, maxWeek, minWeek;

        maxYear = getCurrentSteamTime().Year;
        maxWeek = getBiWeeklyWeekNumber();
        // The release week goes through the same odd-week folding as getBiWeeklyWeekNumber, so the
        // loop stops on a name that matches what the download methods build.
        minWeek = _gregCal.GetWeekOfYear(releaseDate, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);

        if (minWeek % 2 == 0)
            minWeek = minWeek - 1;

        // Walks back one two-week board per step, from the current pair down to the pair holding
        // the release week, newest first. Below week 1 it wraps to the pair 51_52 of the year
        // before.
        while ((maxYear > releaseDate.Year) || (maxYear == releaseDate.Year && maxWeek >= minWeek)) {
            triplesList.Add(new Triple<string, ELeaderboardSortMethod, ELeaderboardDisplayType>("TopEarners_" + maxYear + "_" + maxWeek + "_" + (maxWeek + 1), ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric));
            maxWeek -= 2;
            if (maxWeek < 1) {
                maxWeek = 51;
                maxYear--;
            }
        }
    }

    /// <summary>
    /// This function is called when a leaderboard is found.
    /// We need to store the Leaderboard data from here.
    /// </summary>
    private void handleLeaderboardFind(LeaderboardFindResult_t findResult, bool bIOFailure) {
        // The handle is keyed by the name Steam reports, which is the same name passed to
        // FindOrCreateLeaderboard. Lookups by that name in the download and upload methods depend
        // on this.
        leaderboardHandles[SteamUserStats.GetLeaderboardName(findResult.m_hSteamLeaderboard)] = findResult.m_hSteamLeaderboard;
    }

    /// <summary>
    /// This function called when Leaderboard Entries are downloaded.
    /// Now you can use the methods in the Leaderboard Data region to retrieve the data.
    /// </summary>
    private void handleLeaderboardDownloaded(LeaderboardScoresDownloaded_t downloadedResults, bool bIOFailure) {
        // Create object for the downloaded results from the handle.
        SteamLeaderboardEntries_t handle = downloadedResults.m_hSteamLeaderboardEntries;
        // Each entry is persona name, global rank, score, in download order.
        List<Triple<string, int, int>> leaderboardEntries = new List<Triple<string, int, int>>();
        // Iterate through all leaderboard entries.
        int i = 0;
        LeaderboardEntry_t leaderboardEntry = new LeaderboardEntry_t();
        for(; i < downloadedResults.m_cEntryCount; i++) { // Get downloaded leaderboard entries.
            SteamUserStats.GetDownloadedLeaderboardEntry(handle, i, out leaderboardEntry, null, 0);
            leaderboardEntries.Add(new Triple<string, int, int>(SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser), leaderboardEntry.m_nGlobalRank, leaderboardEntry.m_nScore));
        }

        // Friends and global downloads both end here, so listeners cannot tell which of the two
        // the list came from.
        if (_postLeaderboardDownloadedCallback != null) {
            GARRETRADelegateExecutor.Execute(_postLeaderboardDownloadedCallback, leaderboardEntries, false);
        }
    }

    /// <summary>
    /// This function called when Leaderboard Entries are downloaded.
    /// Now you can use the methods in the Leaderboard Data region to retrieve the data.
    /// </summary>
    private void handleMyScoreDownloaded(LeaderboardScoresDownloaded_t downloadedResult, bool bIOFailure) {
        // Create object for the downloaded results from the handle.
        SteamLeaderboardEntries_t handle = downloadedResult.m_hSteamLeaderboardEntries;
        LeaderboardEntry_t ownScore;
        
        // Only the first row is read, matching the single-row request made in getMyScore.
        SteamUserStats.GetDownloadedLeaderboardEntry(handle, 0, out ownScore, null, 0);

        Int32 myScore = ownScore.m_nScore;
        Int32 myRank = ownScore.m_nGlobalRank;

        if (_postScoreDownloadedCallback != null) {
            // A rank beyond the board's entry count is reported to listeners as rank 0 and score
            // 0.
            if (myRank > SteamUserStats.GetLeaderboardEntryCount(downloadedResult.m_hSteamLeaderboard)) {
                _postScoreDownloadedCallback(0, 0);
            }
            else {
                _postScoreDownloadedCallback(myRank, myScore);
            }
        }
    }

    private void handleMyBiWeeklyEarningsScoreDownloaded(int rank, int score) {
        // Unregisters itself on the first call, so later getMyScore results for other boards do
        // not overwrite the two-week score.
        unregisterScoreDownloadedCallback(handleMyBiWeeklyEarningsScoreDownloaded);        
        _biWeeklyEarningsScore = score;        
    }

    /// <summary>
    /// This function is called when a leaderboard was uploaded. 
    /// </summary>
    private void handleLeaderboardUploaded(LeaderboardScoreUploaded_t upload, bool bIOFailure) {

    }

    #endregion

    public Calendar getCalendar() {
        return _gregCal;
    }
}
