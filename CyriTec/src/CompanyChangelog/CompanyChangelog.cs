/*
 * Serializable company changelog entries that each turn into one log line: the acting player's
 * name followed by a localized message. The abstract base records the actor when the entry is
 * built. It looks up bus, driver, route and player names through the Company singleton only when
 * the line is rendered, so entries store IDs and always show current company data. Subclasses
 * supply the message. Intermediate abstract classes share one message layout across several
 * localization keys.
 */
using UnityEngine;
using UnityEngine.UI;
using System;



namespace CompanyChangelog
{
    [System.Serializable]
    public abstract class Entry : GARRETRAFriendSingleton<Company>.Friend
    {
        /// <summary>
        /// The constructor fills this in only when a SteamManager instance exists; otherwise it
        /// keeps its default.
        /// </summary>
        [GARRETRASerializer.SerializeField] private ulong actorSteamID = default;

        /// <summary>
        /// The actor recorded is whoever the local SteamManager reports at the moment the entry is
        /// constructed.
        /// </summary>
        protected Entry ()
        {
            if (GARRETRASingleton<SteamManager>.inst != null)
                actorSteamID = GARRETRASingleton<SteamManager>.inst.getSteamID ();
        }

        /// <summary>
        /// Joins the actor's name and the subclass message with one space. For example, a BoughtBus
        /// entry yields the actor name, a space, then the bought-bus text with the bus name
        /// inserted.
        /// </summary>
        public string getLogLine ()
        {
            return getSteamName (actorSteamID) + " " + getMessage ();
        }

        protected abstract string getMessage ();

        protected string getBusName (int busID)
        {
            // Falls back to the localized invalid-index text when the company returns no info for
            // this bus ID.
            Company.CompanyData.BusInfo busInfo = Company.instance<Entry> (this).getBusInfo (busID);
            return busInfo == null ? BUSLocaKeys.changelog_invalidIndex.localized : busInfo.name;
        }

        protected string getDriverName (int driverID)
        {
            // Only IDs in the current hired list resolve to a name. Any other ID, including a
            // driver no longer in that list, renders as the invalid-index text.
            var hired = Company.instance<Entry> (this).getHiredDrivers ();
            if (hired.Contains (driverID))
            {
                return Company.instance<Entry> (this).getDriverInfo (driverID).name;
            }
            else return BUSLocaKeys.changelog_invalidIndex.localized;
        }

        protected string getRouteName (int routeID)
        {
            // A route ID the company no longer knows renders as the invalid-index text instead of
            // a name.
            var routeInfo = Company.instance<Entry> (this).getBusRoute (routeID);
            return routeInfo == null ? BUSLocaKeys.changelog_invalidIndex.localized : routeInfo.name;
        }

        protected string getSteamName (ulong steamID)
        {
            // Used both for the entry's actor and for the ban and unban targets below, so all
            // player names resolve the same way.
            return Company.instance<Entry> (this).getSteamNameFromID (steamID);
        }
    }

    [System.Serializable]
    public class BoughtBus : Entry
    {
        public int busID = 0;

        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_boughtBus_.localize (getBusName (busID));
        }
    }

    [System.Serializable]
    public class SoldBus : Entry
    {
        /// <summary>
        /// Stores no bus ID, so the message is fixed localized text with no bus name.
        /// </summary>
        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_soldBus.localized;
        }
    }

    /// <summary>
    /// Single-bus and all-bus customizations share this layout; subclasses only pick the
    /// localization key.
    /// </summary>
    [System.Serializable]
    public abstract class AppliedCustomization : Entry
    {
        public int busID = 0;
        public int customizationCost = 0;

        protected override string getMessage ()
        {
            // Fills the key's two slots in order: the bus name first, then the cost formatted by
            // toCurrency.
            return getLocaKey ().localize (getBusName (busID), customizationCost.toCurrency ());
        }

        protected abstract GARRETRALocaKey getLocaKey ();
    }

    [System.Serializable]
    public class AppliedSingleCustomization : AppliedCustomization
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_appliedCustomization__;
        }
    }

    [System.Serializable]
    public class AppliedCustomizationToAll : AppliedCustomization
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_appliedCustomizationToAll__;
        }
    }

    [System.Serializable]
    public class HireDriver : Entry
    {
        public int driverID = 0;

        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_hireDriver_.localize (getDriverName (driverID));
        }
    }

    [System.Serializable]
    public class FiredDriver : Entry
    {
        /// <summary>
        /// Stores no driver ID, so the message carries no driver name.
        /// </summary>
        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_fireDriver.localized;
        }
    }

    [System.Serializable]
    public abstract class DriverAssignment : Entry
    {
        public int driverID = 0;
        public int routeID = 0;

        /// <summary>
        /// The driver name goes into the first slot and the route name into the second. Each falls
        /// back to the invalid-index text on its own when it can't be resolved.
        /// </summary>
        protected override string getMessage ()
        {
            return getLocaKey ().localize (getDriverName (driverID), getRouteName (routeID));
        }

        protected abstract GARRETRALocaKey getLocaKey ();
    }

    [System.Serializable]
    public class AssignedDriver : DriverAssignment
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_assignedDriver__;
        }
    }

    [System.Serializable]
    public class UnassignedDriver : DriverAssignment
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_unassignedDriver__;
        }
    }

    [System.Serializable]
    public abstract class Route : Entry
    {
        public int routeID = 0;

        protected override string getMessage ()
        {
            // Created routes, updated routes and created offers all render through this one-slot
            // layout with the route name.
            return getLocaKey ().localize (getRouteName (routeID));
        }

        protected abstract GARRETRALocaKey getLocaKey ();
    }

    [System.Serializable]
    public class CreatedRoute : Route
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_createdRoute_;
        }
    }

    [System.Serializable]
    public class UpdatedRoute : Route
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_updatedRoute_;
        }
    }

    [System.Serializable]
    public class CreatedOffer : Route
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_createdOffer_;
        }
    }

    [System.Serializable]
    public class DeletedRoute : Entry
    {
        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_deletedRoute.localized;
        }
    }

    [System.Serializable]
    public abstract class CompletedDrive : Entry
    {
        /// <summary>
        /// driveIncome is an int and companyIncome a long; both are formatted with toCurrency into
        /// the key's two slots in that order.
        /// </summary>
        public int driveIncome = 0;
        public long companyIncome = 0;

        protected override string getMessage ()
        {
            return getLocaKey ().localize (driveIncome.toCurrency (), companyIncome.toCurrency ());
        }

        protected abstract GARRETRALocaKey getLocaKey ();
    }

    [System.Serializable]
    public class CompletedOwnRoute : CompletedDrive
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_completedDrive__;
        }
    }

    [System.Serializable]
    public class CompletedOffer : CompletedDrive
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_completedOffer__;
        }
    }

    [System.Serializable]
    public abstract class CompletedFunMission : Entry
    {
        public int milliseconds = 0;

        protected override string getMessage ()
        {
            // The stored milliseconds become a DateTime that many ticks past zero, so the m:ss.ff
            // format prints minutes, seconds and hundredths. For example, 83450 ms renders as
            // 1:23.45.
            var time = TimeSpan.FromMilliseconds (milliseconds);
            DateTime showTime = new DateTime (time.Ticks);
            return getLocaKey ().localize (showTime.ToString ("m:ss.ff"));
        }

        protected abstract GARRETRALocaKey getLocaKey ();
    }

    [System.Serializable]
    public class BusRaceCompleted : CompletedFunMission
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_completedBusRace_;
        }
    }

    [System.Serializable]
    public class ParcourCompleted : CompletedFunMission
    {
        protected override GARRETRALocaKey getLocaKey ()
        {
            return BUSLocaKeys.changelog_completedParcour_;
        }
    }

    [System.Serializable]
    public class JoinedCompany : Entry
    {
        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_joinedCompany.localized;
        }
    }

    [System.Serializable]
    public class LeftCompany : Entry
    {
        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_leftCompany.localized;
        }
    }

    [System.Serializable]
    public class BannedPlayer : Entry
    {
        /// <summary>
        /// Holds the banned player's ID, which is resolved to a name at render time, just like the
        /// actor's.
        /// </summary>
        public ulong bannedPlayer = 0;

        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_bannedPlayer_.localize (getSteamName (bannedPlayer));
        }
    }

    [System.Serializable]
    public class UnbannedPlayer : Entry
    {
        /// <summary>
        /// Holds the unbanned player's ID, which is resolved through the same name lookup as the
        /// actor's.
        /// </summary>
        public ulong unbannedPlayer = 0;

        protected override string getMessage ()
        {
            return BUSLocaKeys.changelog_unbannedPlayer_.localize (getSteamName (unbannedPlayer));
        }
    }
}
