/*
 * Holds game-wide state as static fields: general flags, the local player, cultures for currency
 * and language, the spawned buses, and nested groups for the current drive session, trailer
 * options and tutorial restrictions. reset returns the general flags and every nested group to
 * their starting values. It leaves player, both culture infos,
 * loadingFreshJoinedCompanyFromMainMenu and commandLineInvitationHandled untouched.
 */
using System.Collections.Generic;
using System.Globalization;

public static class Registry
{
    /*
     * General
     */
    public static bool showDebugOverlay = false;
    public static bool inManagementMode = false;
    public static bool executeVehSetup;
    public static bool loadedFirstPartOfCity = false;
    public static bool loadedWholeCity = false;
    public static bool bosScreenPlaying = false;
    public static bool sceneLoaderDone = false;
    public static Driver player = null;
    /// <summary>
    /// readonly, so currency formatting always uses this culture, while currLanguageCultureInfo can
    /// be reassigned.
    /// </summary>
    public static readonly CultureInfo currencyCultureInfo = new CultureInfo("de-DE");
    public static CultureInfo currLanguageCultureInfo = new CultureInfo("de-DE");
    public static bool loadingFreshJoinedCompanyFromMainMenu = false;
    public static bool commandLineInvitationHandled = false;
	public static List<Bus> spawnedBusses = new List<Bus>();
	
    public static void reset()
    {
        showDebugOverlay = false;
        inManagementMode = false;
        // reset sets this to true, unlike its field default of false, so vehicle setup runs after
        // every reset.
        executeVehSetup = true;
        loadedFirstPartOfCity = false;
        loadedWholeCity = false;
        bosScreenPlaying = false;
        sceneLoaderDone = false;
        // A new list is assigned rather than the old one cleared, so code still holding the old
        // list keeps its contents.
        spawnedBusses = new List<Bus>();

        TrailerOptions.ghostCamControls = false;
        TrailerOptions.hideQuickMenu = false;
        TrailerOptions.mirrorsAlwaysOn = false;

        // -1 marks no active route or job; these fields hold 0 until the first reset.
        Session.activeRouteID = -1;
        Session.activeJobID = -1;
        Session.showActiveRouteUI = true;
        Session.isActionCamActive = false;
        Session.wasActionCamActiveOnce = false;
        Session.routeCompleted = false;
        Session.reverseDrive = false;
		Session.quickStart = false;
		Session.quickEnd = false;
        Session.driveBusID = 0;
        Session.activeRoute = null;
        // vehicleVolumeMultiplier holds 0 until reset sets it to 1.0.
        Session.vehicleVolumeMultiplier = 1.0f;

        Tutorial.doingTutorial = false;
        Tutorial.hideMap = false;
        Tutorial.busDoorsLocked = false;
    }

    public static class Session
    {
        public static int activeRouteID;
        public static int activeJobID;
        public static bool showActiveRouteUI;
        public static bool isActionCamActive = false;
        public static bool wasActionCamActiveOnce = false;
        public static bool routeCompleted = false;
        public static bool reverseDrive = false;
	    public static bool quickStart = false;
	    public static bool quickEnd = false;
		public static int driveBusID = 0;
        public static BusRouteRuntime activeRoute = null;
        public static float vehicleVolumeMultiplier;
    }

    public static class TrailerOptions
    {
        public static bool hideQuickMenu = false;
        public static bool ghostCamControls = false;
        public static bool mirrorsAlwaysOn = false;
    }

    public static class Tutorial
    {
        public static bool doingTutorial = false;
        public static bool hideMap = false;
        public static bool busDoorsLocked = false;
    }

    public static class Events
    {
        /// <summary>
        /// The event name is kept as a constant string so that senders and listeners match on the
        /// same text.
        /// </summary>
        public const string OnDriveSessionStart = "OnDriveSessionStart";
    }
}
