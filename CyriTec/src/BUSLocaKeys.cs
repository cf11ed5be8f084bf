/*
 * Declares, as static members of BUSLocaKeys, one GARRETRALocaKey field per text entry, a public
 * list of key strings and a private delegate that produces such a list. Because the fields are
 * public and static, each key is reached as BUSLocaKeys.ui_ok and the like without an instance.
 * One set of values is shared by every instance and thread in the application domain. The runtime
 * runs type initialization once, no later than the first read of a static field, so reads made
 * after it finishes see the assigned keys. A read from code that the initialization itself calls
 * can still see a default. Field names group by prefix, such as action_, dlg_, message_, mission_,
 * sidebar_, ui_ and vo_, and then by sub-prefix and suffix.
 */
using System;
using System.Collections.Generic;

[Serializable]
public partial class BUSLocaKeys
{
	/// <summary>
	/// Holds one static key per localized text entry: 1270 fields, declared from this line through
	/// vo_tut_warn_openingDoorWhileDriving. Each is static readonly, so it can be assigned only by
	/// a field initializer or a static constructor of BUSLocaKeys, which may sit in any part of
	/// this partial class. Until that runs, reading a field yields the default value of
	/// GARRETRALocaKey. [Serializable] covers instance state only: neither .NET serialization nor
	/// Unity writes static fields, so none of these keys travel with a serialized instance. The
	/// declarations follow ordinal, char-code order, which is case-sensitive and puts '0'-'9' and
	/// 'A'-'Z' before '_' and 'a'-'z'. The achievement block runs 1_1 through 1_30 with no gaps,
	/// one _DESC and one _NAME each, so 60 fields.
	/// </summary>
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_10_DESC;
	/// <summary>
	/// Within each achievement number the _DESC field comes before the _NAME field, because 'D'
	/// sorts before 'N', so the two keys for one achievement sit on adjacent lines. A new
	/// achievement number needs both of its fields placed together by that same rule.
	/// </summary>
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_10_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_11_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_11_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_12_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_12_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_13_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_13_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_14_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_14_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_15_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_15_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_16_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_16_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_17_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_17_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_18_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_18_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_19_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_19_NAME;
	/// <summary>
	/// Worked example of the ordinal rule: NEW_ACHIEVEMENT_1_1_DESC and NEW_ACHIEVEMENT_1_19_NAME
	/// share the prefix NEW_ACHIEVEMENT_1_1, and the next characters are '_' (95) against '9' (57).
	/// So every 1_1x key lands before 1_1_DESC, and the same step puts 1_2_DESC after 1_29_NAME
	/// further down.
	/// </summary>
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_1_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_1_NAME;
	/// <summary>
	/// 1_20_DESC follows 1_1_NAME because the comparison is decided at the character after
	/// NEW_ACHIEVEMENT_1_, where '1' (49) is less than '2' (50); the digits that follow no longer
	/// matter. So numeric order and declared order part ways wherever two achievement numbers
	/// differ in digit count.
	/// </summary>
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_20_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_20_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_21_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_21_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_22_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_22_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_23_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_23_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_24_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_24_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_25_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_25_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_26_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_26_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_27_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_27_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_28_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_28_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_29_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_29_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_2_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_2_NAME;
	/// <summary>
	/// 1_30 lands between 1_2_NAME and 1_3_DESC: against 1_2_ it sorts later on '2' &lt; '3', and
	/// against 1_3_ it sorts earlier on '0' (48) &lt; '_' (95). A new 1_31 would go right after
	/// 1_30_NAME for the same reasons, and a 1_40 would sort after 1_3_NAME and before 1_4_DESC.
	/// </summary>
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_30_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_30_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_3_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_3_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_4_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_4_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_5_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_5_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_6_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_6_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_7_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_7_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_8_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_8_NAME;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_9_DESC;
	public static readonly GARRETRALocaKey NEW_ACHIEVEMENT_1_9_NAME;
	/// <summary>
	/// The action_ prefix starts the lowercase section, since 'N' (78) sorts before 'a' (97), so
	/// all 60 NEW_ACHIEVEMENT fields precede these 48. A field added anywhere in this list must
	/// also be assigned by the code that sets these keys; otherwise it keeps the default value of
	/// GARRETRALocaKey for the life of the process. Removing or renaming a field breaks, at compile
	/// time, every reference to the old name.
	/// </summary>
	public static readonly GARRETRALocaKey action_advert;
	public static readonly GARRETRALocaKey action_airConditionDecrement;
	public static readonly GARRETRALocaKey action_airConditionIncrement;
	public static readonly GARRETRALocaKey action_appease;
	/// <summary>
	/// Opposite states pair up as Off before On ('f' &lt; 'n'), here and in cruiseControl, engine,
	/// handBrake and warningLight. Close sorts before Open the same way for door and gate. Each
	/// state has its own field, so text for both directions of a change takes two keys.
	/// </summary>
	public static readonly GARRETRALocaKey action_busstopBrakeOff;
	public static readonly GARRETRALocaKey action_busstopBrakeOn;
	/// <summary>
	/// The three action_cashier_ fields share one prefix and differ only by suffix, ordered coin,
	/// exit, use by their first letters; the order is alphabetical and carries no sequence of use.
	/// </summary>
	public static readonly GARRETRALocaKey action_cashier_coin;
	public static readonly GARRETRALocaKey action_cashier_exit;
	public static readonly GARRETRALocaKey action_cashier_use;
	public static readonly GARRETRALocaKey action_cruiseControlOff;
	public static readonly GARRETRALocaKey action_cruiseControlOn;
	public static readonly GARRETRALocaKey action_doorClose;
	public static readonly GARRETRALocaKey action_doorOpen;
	/// <summary>
	/// action_doorRelock precedes action_doorUnlock by 'R' &lt; 'U', so the door fields after
	/// "action_door" run Close, Open, Relock, Unlock, all with an uppercase letter at that
	/// position.
	/// </summary>
	public static readonly GARRETRALocaKey action_doorRelock;
	public static readonly GARRETRALocaKey action_doorUnlock;
	/// <summary>
	/// action_door_Front, _Mid and _Rear come after action_doorUnlock rather than beside doorOpen.
	/// The character after "action_door" is '_' (95) here and an uppercase letter in the fields
	/// above, and every uppercase ASCII letter is below '_'. Among themselves they sort F, M, R.
	/// </summary>
	public static readonly GARRETRALocaKey action_door_Front;
	public static readonly GARRETRALocaKey action_door_Mid;
	public static readonly GARRETRALocaKey action_door_Rear;
	public static readonly GARRETRALocaKey action_drinkCoffee;
	public static readonly GARRETRALocaKey action_engineOff;
	public static readonly GARRETRALocaKey action_engineOn;
	public static readonly GARRETRALocaKey action_enterCockpit;
	public static readonly GARRETRALocaKey action_exitCockpit;
	public static readonly GARRETRALocaKey action_gateClose;
	public static readonly GARRETRALocaKey action_gateOpen;
	public static readonly GARRETRALocaKey action_handBrakeOff;
	public static readonly GARRETRALocaKey action_handBrakeOn;
	/// <summary>
	/// action_ignitionTurnLeft precedes action_ignitionTurnRight by 'L' &lt; 'R'; neither carries
	/// an Off or On suffix like the neighbouring brake fields.
	/// </summary>
	public static readonly GARRETRALocaKey action_ignitionTurnLeft;
	public static readonly GARRETRALocaKey action_ignitionTurnRight;
	/// <summary>
	/// kneelingActivate comes before kneelingDeactivate ('A' &lt; 'D'), and rampExtend before
	/// rampRetreat further down ('E' &lt; 'R'). Like the Off/On pairs, these two-state actions have
	/// one field per direction.
	/// </summary>
	public static readonly GARRETRALocaKey action_kneelingActivate;
	public static readonly GARRETRALocaKey action_kneelingDeactivate;
	/// <summary>
	/// action_lightSwitch sorts before the three action_lightToggle_ fields because 'S' (83) is
	/// less than 'T' (84) at the first differing character. The lightToggle_ suffixes Cashier,
	/// Cockpit and Passenger then order by 'a' &lt; 'o' and 'C' &lt; 'P'.
	/// </summary>
	public static readonly GARRETRALocaKey action_lightSwitch;
	public static readonly GARRETRALocaKey action_lightToggle_Cashier;
	public static readonly GARRETRALocaKey action_lightToggle_Cockpit;
	public static readonly GARRETRALocaKey action_lightToggle_Passenger;
	/// <summary>
	/// action_mirror_exit and action_mirror_use follow the same exit/use naming as
	/// action_cashier_exit and action_cashier_use, with exit first since 'e' &lt; 'u'.
	/// </summary>
	public static readonly GARRETRALocaKey action_mirror_exit;
	public static readonly GARRETRALocaKey action_mirror_use;
	public static readonly GARRETRALocaKey action_openTablet;
	/// <summary>
	/// action_radioNextTrack precedes action_radioOnOff because 'N' &lt; 'O'. action_radioOnOff is
	/// a single field for both states, unlike the Off/On pairs above.
	/// </summary>
	public static readonly GARRETRALocaKey action_radioNextTrack;
	public static readonly GARRETRALocaKey action_radioOnOff;
	public static readonly GARRETRALocaKey action_rampExtend;
	public static readonly GARRETRALocaKey action_rampRetreat;
	public static readonly GARRETRALocaKey action_rejectDrunk;
	public static readonly GARRETRALocaKey action_soundHorn;
	/// <summary>
	/// action_unjam_door puts the verb first, while the door fields above put "door" first, so it
	/// sorts among the u entries, far from action_doorOpen. A search by prefix for door keys has to
	/// cover both spellings.
	/// </summary>
	public static readonly GARRETRALocaKey action_unjam_door;
	public static readonly GARRETRALocaKey action_warningLightOff;
	public static readonly GARRETRALocaKey action_warningLightOn;
	public static readonly GARRETRALocaKey action_windscreenWiper;
	/// <summary>
	/// The bus_announcement_ suffixes declared here are 01, 03, 04 and 06 through 10, eight fields
	/// in all. Padding to two digits keeps ordinal order equal to numeric order up to 99. A
	/// three-digit suffix such as 100 would sort after 10, because a name sorts before any longer
	/// name it prefixes, and before any 11.
	/// </summary>
	public static readonly GARRETRALocaKey bus_announcement_01;
	public static readonly GARRETRALocaKey bus_announcement_03;
	public static readonly GARRETRALocaKey bus_announcement_04;
	public static readonly GARRETRALocaKey bus_announcement_06;
	public static readonly GARRETRALocaKey bus_announcement_07;
	public static readonly GARRETRALocaKey bus_announcement_08;
	public static readonly GARRETRALocaKey bus_announcement_09;
	public static readonly GARRETRALocaKey bus_announcement_10;
	/// <summary>
	/// busstop_name_ holds 49 fields here. busstop_name_TVtower_east comes first because its suffix
	/// starts with uppercase 'T', which is below every lowercase letter. An all-lowercase spelling
	/// would be a different identifier and would land after busstop_name_trade_fair and before
	/// busstop_name_university, since 'r' &lt; 'v'.
	/// </summary>
	public static readonly GARRETRALocaKey busstop_name_TVtower_east;
	public static readonly GARRETRALocaKey busstop_name_bridge_01;
	/// <summary>
	/// center_01, center_02, central_station_east, central_station_north, concert_hall_01 and
	/// concert_hall_02 are split at the fifth character of the suffix, where 'e' in "center" is
	/// below 'r' in "central". concert_ follows both because 'o' is above 'e' at the second
	/// character.
	/// </summary>
	public static readonly GARRETRALocaKey busstop_name_center_01;
	public static readonly GARRETRALocaKey busstop_name_center_02;
	public static readonly GARRETRALocaKey busstop_name_central_station_east;
	public static readonly GARRETRALocaKey busstop_name_central_station_north;
	public static readonly GARRETRALocaKey busstop_name_concert_hall_01;
	public static readonly GARRETRALocaKey busstop_name_concert_hall_02;
	/// <summary>
	/// Numbered district suffixes run historical 01 to 08, industry 01 to 05, modern 01 to 06,
	/// residential 01 to 06 and suburban 01 to 10, each padded to two digits. Names without a
	/// number, such as busstop_name_museum or busstop_name_stadium, are placed between the numbered
	/// runs by the same ordinal rule.
	/// </summary>
	public static readonly GARRETRALocaKey busstop_name_historical_01;
	public static readonly GARRETRALocaKey busstop_name_historical_02;
	public static readonly GARRETRALocaKey busstop_name_historical_03;
	public static readonly GARRETRALocaKey busstop_name_historical_04;
	public static readonly GARRETRALocaKey busstop_name_historical_05;
	public static readonly GARRETRALocaKey busstop_name_historical_06;
	public static readonly GARRETRALocaKey busstop_name_historical_07;
	public static readonly GARRETRALocaKey busstop_name_historical_08;
	public static readonly GARRETRALocaKey busstop_name_industry_01;
	public static readonly GARRETRALocaKey busstop_name_industry_02;
	public static readonly GARRETRALocaKey busstop_name_industry_03;
	public static readonly GARRETRALocaKey busstop_name_industry_04;
	public static readonly GARRETRALocaKey busstop_name_industry_05;
	public static readonly GARRETRALocaKey busstop_name_modern_01;
	public static readonly GARRETRALocaKey busstop_name_modern_02;
	public static readonly GARRETRALocaKey busstop_name_modern_03;
	public static readonly GARRETRALocaKey busstop_name_modern_04;
	public static readonly GARRETRALocaKey busstop_name_modern_05;
	public static readonly GARRETRALocaKey busstop_name_modern_06;
	public static readonly GARRETRALocaKey busstop_name_museum;
	public static readonly GARRETRALocaKey busstop_name_residential_01;
	public static readonly GARRETRALocaKey busstop_name_residential_02;
	public static readonly GARRETRALocaKey busstop_name_residential_03;
	public static readonly GARRETRALocaKey busstop_name_residential_04;
	public static readonly GARRETRALocaKey busstop_name_residential_05;
	public static readonly GARRETRALocaKey busstop_name_residential_06;
	public static readonly GARRETRALocaKey busstop_name_shopping_center;
	public static readonly GARRETRALocaKey busstop_name_stadium;
	public static readonly GARRETRALocaKey busstop_name_suburban_01;
	public static readonly GARRETRALocaKey busstop_name_suburban_02;
	public static readonly GARRETRALocaKey busstop_name_suburban_03;
	public static readonly GARRETRALocaKey busstop_name_suburban_04;
	public static readonly GARRETRALocaKey busstop_name_suburban_05;
	public static readonly GARRETRALocaKey busstop_name_suburban_06;
	public static readonly GARRETRALocaKey busstop_name_suburban_07;
	public static readonly GARRETRALocaKey busstop_name_suburban_08;
	public static readonly GARRETRALocaKey busstop_name_suburban_09;
	/// <summary>
	/// suburban_10 shows the padding at work: it sorts after suburban_09 and before
	/// suburban_center, since '1' (49) is below 'c' (99). An unpadded suburban_2 would instead sort
	/// after suburban_10.
	/// </summary>
	public static readonly GARRETRALocaKey busstop_name_suburban_10;
	public static readonly GARRETRALocaKey busstop_name_suburban_center;
	public static readonly GARRETRALocaKey busstop_name_trade_fair;
	public static readonly GARRETRALocaKey busstop_name_university;
	/// <summary>
	/// Among the 12 cashier_ fields, cashier_DeleteAbreviation and cashier_Print come ahead of the
	/// lowercase suffixes because 'D' and 'P' are uppercase. The four fields ending in Abreviation
	/// must be named exactly as declared at every use.
	/// </summary>
	public static readonly GARRETRALocaKey cashier_DeleteAbreviation;
	public static readonly GARRETRALocaKey cashier_Print;
	public static readonly GARRETRALocaKey cashier_defaultPrice;
	/// <summary>
	/// cashier_defaultPrice, cashier_discountPrice1 and cashier_discountPrice2 are three separate
	/// fields, and the trailing 1 and 2 are part of the names. A cashier_discountPrice3 would sort
	/// directly after cashier_discountPrice2 and before cashier_noSelection.
	/// </summary>
	public static readonly GARRETRALocaKey cashier_discountPrice1;
	public static readonly GARRETRALocaKey cashier_discountPrice2;
	public static readonly GARRETRALocaKey cashier_noSelection;
	public static readonly GARRETRALocaKey cashier_regularAbreviation;
	/// <summary>
	/// regular, senior and student appear again in the message_ticketClass fields and as reg, sen
	/// and stu in the vo_ticketBuy_ fields. Each spelling is a distinct identifier, so renaming one
	/// leaves the others unchanged.
	/// </summary>
	public static readonly GARRETRALocaKey cashier_seniorAbreviation;
	public static readonly GARRETRALocaKey cashier_studentAbreviation;
	/// <summary>
	/// cashier_ticketDay, cashier_ticketOneTrip and cashier_ticketWeek sort by 'D' &lt; 'O' &lt;
	/// 'W'. The vo_ticketBuy_ fields spell the same three as day, 1trip and week, where 1trip sorts
	/// first because '1' is below any letter.
	/// </summary>
	public static readonly GARRETRALocaKey cashier_ticketDay;
	public static readonly GARRETRALocaKey cashier_ticketOneTrip;
	public static readonly GARRETRALocaKey cashier_ticketWeek;
	/// <summary>
	/// Each of the 9 challenge_ fields ends in a single underscore. The underscore belongs to the
	/// identifier, so dropping it at a use site names a different member.
	/// </summary>
	public static readonly GARRETRALocaKey challenge_adsEarnings_;
	public static readonly GARRETRALocaKey challenge_busses_;
	public static readonly GARRETRALocaKey challenge_driver_;
	public static readonly GARRETRALocaKey challenge_minIncome_;
	public static readonly GARRETRALocaKey challenge_modernBusses_;
	public static readonly GARRETRALocaKey challenge_routeCount_;
	public static readonly GARRETRALocaKey challenge_routeLength_;
	public static readonly GARRETRALocaKey challenge_routeRating_;
	public static readonly GARRETRALocaKey challenge_transportedPassengers_;
	/// <summary>
	/// changelog_ holds 22 fields ending in zero, one or two underscores.
	/// changelog_appliedCustomizationToAll__ precedes changelog_appliedCustomization__ because,
	/// after the shared "changelog_appliedCustomization", 'T' (84) is below '_' (95).
	/// </summary>
	public static readonly GARRETRALocaKey changelog_appliedCustomizationToAll__;
	public static readonly GARRETRALocaKey changelog_appliedCustomization__;
	public static readonly GARRETRALocaKey changelog_assignedDriver__;
	public static readonly GARRETRALocaKey changelog_bannedPlayer_;
	public static readonly GARRETRALocaKey changelog_boughtBus_;
	public static readonly GARRETRALocaKey changelog_completedBusRace_;
	public static readonly GARRETRALocaKey changelog_completedDrive__;
	public static readonly GARRETRALocaKey changelog_completedOffer__;
	public static readonly GARRETRALocaKey changelog_completedParcour_;
	public static readonly GARRETRALocaKey changelog_createdOffer_;
	public static readonly GARRETRALocaKey changelog_createdRoute_;
	/// <summary>
	/// From changelog_deletedRoute on, names without a trailing underscore sit between underscored
	/// ones in plain ordinal order. Trailing underscores affect placement only when they are
	/// reached before the first differing character.
	/// </summary>
	public static readonly GARRETRALocaKey changelog_deletedRoute;
	public static readonly GARRETRALocaKey changelog_fireDriver;
	public static readonly GARRETRALocaKey changelog_hireDriver_;
	public static readonly GARRETRALocaKey changelog_invalidIndex;
	public static readonly GARRETRALocaKey changelog_joinedCompany;
	public static readonly GARRETRALocaKey changelog_leftCompany;
	public static readonly GARRETRALocaKey changelog_postedToBillboard;
	public static readonly GARRETRALocaKey changelog_soldBus;
	public static readonly GARRETRALocaKey changelog_unassignedDriver__;
	public static readonly GARRETRALocaKey changelog_unbannedPlayer_;
	public static readonly GARRETRALocaKey changelog_updatedRoute_;
	/// <summary>
	/// The dlg_ block holds 115 fields, most in _content and _title pairs. Because 'c' (99) is
	/// below 't' (116), _content comes first in each pair and the two sit on adjacent lines, as
	/// with dlg_accidentPassenger_content and dlg_accidentPassenger_title. Some content fields
	/// carry one or two trailing underscores, for example dlg_banPlayer_content_, while their
	/// titles have none.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_accidentPassenger_content;
	public static readonly GARRETRALocaKey dlg_accidentPassenger_title;
	/// <summary>
	/// dlg_applyCust_skippedBus_ sorts before dlg_applyCustomizationToOthers_ because, after
	/// "dlg_applyCust", the next characters are '_' (95) and 'o' (111).
	/// </summary>
	public static readonly GARRETRALocaKey dlg_applyCust_skippedBus_content_;
	public static readonly GARRETRALocaKey dlg_applyCust_skippedBus_title;
	public static readonly GARRETRALocaKey dlg_applyCustomizationToOthers_content_;
	public static readonly GARRETRALocaKey dlg_applyCustomizationToOthers_title;
	public static readonly GARRETRALocaKey dlg_banPlayer_content_;
	public static readonly GARRETRALocaKey dlg_banPlayer_title;
	public static readonly GARRETRALocaKey dlg_belowZeroMoneyWarning_content_;
	public static readonly GARRETRALocaKey dlg_belowZeroMoneyWarning_title;
	public static readonly GARRETRALocaKey dlg_bigAccident_content;
	public static readonly GARRETRALocaKey dlg_bigAccident_title;
	public static readonly GARRETRALocaKey dlg_busAlreadyLocked_content;
	public static readonly GARRETRALocaKey dlg_busAlreadyLocked_title;
	/// <summary>
	/// dlg_busLockedText and dlg_busLockedTitle join their parts without an underscore, unlike the
	/// _content/_title pairs; 'e' &lt; 'i' still puts the text first. They follow
	/// dlg_busAlreadyLocked_ because 'L' is above 'A' after "dlg_bus".
	/// </summary>
	public static readonly GARRETRALocaKey dlg_busLockedText;
	public static readonly GARRETRALocaKey dlg_busLockedTitle;
	/// <summary>
	/// The 11 dlg_busRace_ fields form endDlg (3), failDlg (2), overlay (4) and startDlg (2)
	/// groups, which sort e, f, o, s. startDlg_text_ carries a trailing underscore and still
	/// precedes startDlg_title, since 'e' &lt; 'i' at the second letter.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_busRace_endDlg_friendsResults;
	public static readonly GARRETRALocaKey dlg_busRace_endDlg_globalResults;
	public static readonly GARRETRALocaKey dlg_busRace_endDlg_text;
	public static readonly GARRETRALocaKey dlg_busRace_failDlg_text;
	public static readonly GARRETRALocaKey dlg_busRace_failDlg_title;
	public static readonly GARRETRALocaKey dlg_busRace_overlay_goalsState;
	public static readonly GARRETRALocaKey dlg_busRace_overlay_timePassed;
	public static readonly GARRETRALocaKey dlg_busRace_overlay_timeRemaining;
	public static readonly GARRETRALocaKey dlg_busRace_overlay_title;
	public static readonly GARRETRALocaKey dlg_busRace_startDlg_text_;
	public static readonly GARRETRALocaKey dlg_busRace_startDlg_title;
	public static readonly GARRETRALocaKey dlg_cannotLoadOnlineCompany_content;
	public static readonly GARRETRALocaKey dlg_cannotLoadOnlineCompany_title;
	/// <summary>
	/// dlg_connectionIssue_ has four fields: besides content__ and title it has closeCompany and
	/// retry. closeCompany precedes content__ because 'l' &lt; 'o' at the second letter.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_connectionIssue_closeCompany;
	public static readonly GARRETRALocaKey dlg_connectionIssue_content__;
	public static readonly GARRETRALocaKey dlg_connectionIssue_retry;
	public static readonly GARRETRALocaKey dlg_connectionIssue_title;
	public static readonly GARRETRALocaKey dlg_deleteCompany_content;
	public static readonly GARRETRALocaKey dlg_deleteCompany_title;
	public static readonly GARRETRALocaKey dlg_deleteRoute_content;
	public static readonly GARRETRALocaKey dlg_deleteRoute_title;
	public static readonly GARRETRALocaKey dlg_driveSavedRoute_content;
	public static readonly GARRETRALocaKey dlg_driveSavedRoute_title;
	/// <summary>
	/// dlg_error_lastTickDataNull and dlg_error_title share the dlg_error_ prefix, with
	/// lastTickDataNull in the slot a _content field would take; 'l' &lt; 't' puts it first.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_error_lastTickDataNull;
	public static readonly GARRETRALocaKey dlg_error_title;
	public static readonly GARRETRALocaKey dlg_fireDriver_content;
	public static readonly GARRETRALocaKey dlg_fireDriver_title;
	public static readonly GARRETRALocaKey dlg_gameOver_content;
	public static readonly GARRETRALocaKey dlg_gameOver_title;
	public static readonly GARRETRALocaKey dlg_gotFreeBus_content;
	public static readonly GARRETRALocaKey dlg_gotFreeBus_title;
	public static readonly GARRETRALocaKey dlg_inviteWhileDriving_content;
	public static readonly GARRETRALocaKey dlg_inviteWhileDriving_title;
	/// <summary>
	/// dlg_joinFailedBan_content_ is the one joinFailed-prefixed field with Ban in its name. It
	/// sorts before dlg_joinFailed_content because 'B' (66) is below '_' (95), and
	/// dlg_joinFailed_title follows both.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_joinFailedBan_content_;
	public static readonly GARRETRALocaKey dlg_joinFailed_content;
	public static readonly GARRETRALocaKey dlg_joinFailed_title;
	public static readonly GARRETRALocaKey dlg_joinedCompany_content;
	public static readonly GARRETRALocaKey dlg_joinedCompany_title;
	/// <summary>
	/// The same rule orders dlg_leaveCompanyLast_content ahead of dlg_leaveCompany_content, since
	/// 'L' &lt; '_', and dlg_leaveCompany_title closes the group.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_leaveCompanyLast_content;
	public static readonly GARRETRALocaKey dlg_leaveCompany_content;
	public static readonly GARRETRALocaKey dlg_leaveCompany_title;
	public static readonly GARRETRALocaKey dlg_moreDriverThanBusses_content;
	public static readonly GARRETRALocaKey dlg_moreDriverThanBusses_title;
	public static readonly GARRETRALocaKey dlg_noBusses_content;
	public static readonly GARRETRALocaKey dlg_noBusses_title;
	public static readonly GARRETRALocaKey dlg_noCompanyData_content;
	public static readonly GARRETRALocaKey dlg_noCompanyData_title;
	/// <summary>
	/// dlg_npcDriverLevelup_ has three fields, content_, singleLine_ and title, sorted c, s, t; the
	/// first two end in a single underscore.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_npcDriverLevelup_content_;
	public static readonly GARRETRALocaKey dlg_npcDriverLevelup_singleLine_;
	public static readonly GARRETRALocaKey dlg_npcDriverLevelup_title;
	/// <summary>
	/// The four dlg_parcourDrive_ fields, endDlg_text, overlay_obstaclesHit, startDlg_text_ and
	/// startDlg_title, follow the naming of the busRace group with fewer entries.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_parcourDrive_endDlg_text;
	public static readonly GARRETRALocaKey dlg_parcourDrive_overlay_obstaclesHit;
	public static readonly GARRETRALocaKey dlg_parcourDrive_startDlg_text_;
	public static readonly GARRETRALocaKey dlg_parcourDrive_startDlg_title;
	public static readonly GARRETRALocaKey dlg_quitGame_content;
	public static readonly GARRETRALocaKey dlg_quitGame_title;
	public static readonly GARRETRALocaKey dlg_renameBus_content;
	public static readonly GARRETRALocaKey dlg_renameBus_title;
	public static readonly GARRETRALocaKey dlg_renameDriver_content;
	public static readonly GARRETRALocaKey dlg_renameDriver_title;
	public static readonly GARRETRALocaKey dlg_returnToManagement_content;
	public static readonly GARRETRALocaKey dlg_returnToManagement_title;
	public static readonly GARRETRALocaKey dlg_routeActionImpossible_content;
	public static readonly GARRETRALocaKey dlg_routeActionImpossible_title;
	public static readonly GARRETRALocaKey dlg_routeNotValid_content;
	public static readonly GARRETRALocaKey dlg_routeNotValid_title;
	public static readonly GARRETRALocaKey dlg_routeStillLocked_content;
	public static readonly GARRETRALocaKey dlg_routeStillLocked_title;
	/// <summary>
	/// dlg_saveGameDuplicate_ and dlg_saveGameExists_ come before dlg_saveRoute_, which comes
	/// before dlg_savegameCorrupted_: uppercase 'G' (71) and 'R' (82) both sort below lowercase 'g'
	/// (103). The two spellings saveGame and savegame are distinct identifiers.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_saveGameDuplicate_content;
	public static readonly GARRETRALocaKey dlg_saveGameDuplicate_title;
	public static readonly GARRETRALocaKey dlg_saveGameExists_content;
	public static readonly GARRETRALocaKey dlg_saveGameExists_title;
	public static readonly GARRETRALocaKey dlg_saveRoute_content;
	public static readonly GARRETRALocaKey dlg_saveRoute_title;
	public static readonly GARRETRALocaKey dlg_savegameCorrupted_content;
	public static readonly GARRETRALocaKey dlg_savegameCorrupted_title;
	public static readonly GARRETRALocaKey dlg_sellBus_content;
	public static readonly GARRETRALocaKey dlg_sellBus_title;
	public static readonly GARRETRALocaKey dlg_setCompanyOnline_content;
	public static readonly GARRETRALocaKey dlg_setCompanyOnline_title;
	public static readonly GARRETRALocaKey dlg_shareholderJoined_content_;
	public static readonly GARRETRALocaKey dlg_shareholderJoined_title;
	public static readonly GARRETRALocaKey dlg_syncIssue_content;
	public static readonly GARRETRALocaKey dlg_syncIssue_title;
	/// <summary>
	/// dlg_tickComplete_ has five fields, earned, friendsTopEarners, globalTopEarners, name and
	/// rank, none of them a _title.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_tickComplete_earned;
	public static readonly GARRETRALocaKey dlg_tickComplete_friendsTopEarners;
	public static readonly GARRETRALocaKey dlg_tickComplete_globalTopEarners;
	public static readonly GARRETRALocaKey dlg_tickComplete_name;
	public static readonly GARRETRALocaKey dlg_tickComplete_rank;
	/// <summary>
	/// dlg_tooManyJobOffers_text_ pairs with a _title like the busRace start dialog.
	/// dlg_tooMuchDept_ follows because "tooMa" sorts before "tooMu" ('a' &lt; 'u').
	/// </summary>
	public static readonly GARRETRALocaKey dlg_tooManyJobOffers_text_;
	public static readonly GARRETRALocaKey dlg_tooManyJobOffers_title;
	public static readonly GARRETRALocaKey dlg_tooMuchDept_content;
	public static readonly GARRETRALocaKey dlg_tooMuchDept_title;
	/// <summary>
	/// dlg_tutorial precedes dlg_tutorialText because, in ordinal order, a string that is a prefix
	/// of another sorts first.
	/// </summary>
	public static readonly GARRETRALocaKey dlg_tutorial;
	public static readonly GARRETRALocaKey dlg_tutorialText;
	public static readonly GARRETRALocaKey dlg_unbanPlayer_content_;
	public static readonly GARRETRALocaKey dlg_unbanPlayer_title;
	public static readonly GARRETRALocaKey dlg_youHaveBeenBanned_content_;
	public static readonly GARRETRALocaKey dlg_youHaveBeenBanned_title;
	/// <summary>
	/// goal_getToNextBusstop is the one goal_ field declared here; it sorts between dlg_ and
	/// message_ because 'g' falls between 'd' and 'm'.
	/// </summary>
	public static readonly GARRETRALocaKey goal_getToNextBusstop;
	/// <summary>
	/// The message_ block has 51 fields. message_ACRequest_Lower and _Raise lead it because their
	/// suffix starts with uppercase 'A', and Lower precedes Raise by 'L' &lt; 'R'. The same two
	/// directions appear as lower and raise in vo_pax_changeAC_ and as Decrement and Increment in
	/// action_airCondition.
	/// </summary>
	public static readonly GARRETRALocaKey message_ACRequest_Lower;
	public static readonly GARRETRALocaKey message_ACRequest_Raise;
	public static readonly GARRETRALocaKey message_bendyBusWillBreak;
	public static readonly GARRETRALocaKey message_doorBlocked;
	public static readonly GARRETRALocaKey message_doorJammed;
	public static readonly GARRETRALocaKey message_emergencyLeverOn;
	/// <summary>
	/// message_hintUnlockCursor_ comes before message_hint_brakeWarning and
	/// message_hint_exitCockpitWarning, since after "message_hint" 'U' (85) is below '_' (95). The
	/// trailing underscore on hintUnlockCursor_ plays no part in that comparison.
	/// </summary>
	public static readonly GARRETRALocaKey message_hintUnlockCursor_;
	public static readonly GARRETRALocaKey message_hint_brakeWarning;
	public static readonly GARRETRALocaKey message_hint_exitCockpitWarning;
	public static readonly GARRETRALocaKey message_manualRamp;
	public static readonly GARRETRALocaKey message_moneyReceived;
	public static readonly GARRETRALocaKey message_moneyReturned;
	public static readonly GARRETRALocaKey message_requestedTickets;
	public static readonly GARRETRALocaKey message_routeCompleted;
	public static readonly GARRETRALocaKey message_ticketClassRegular;
	public static readonly GARRETRALocaKey message_ticketClassSenior;
	public static readonly GARRETRALocaKey message_ticketClassStudent;
	public static readonly GARRETRALocaKey message_troubleMaker;
	/// <summary>
	/// The 32 message_tut fields sort by the word after "tut", so paired steps are split:
	/// message_tutTurnOffHeadlights and message_tutTurnOnHeadlights are separated by the other
	/// TurnOff fields. message_tutCharCamContros is spelled as declared and must be named that way.
	/// </summary>
	public static readonly GARRETRALocaKey message_tutBusControls;
	public static readonly GARRETRALocaKey message_tutChangeToThirdPerson;
	public static readonly GARRETRALocaKey message_tutCharCamContros;
	public static readonly GARRETRALocaKey message_tutCharMoveControls;
	public static readonly GARRETRALocaKey message_tutCloseAllDoors;
	public static readonly GARRETRALocaKey message_tutDisableKneeling;
	public static readonly GARRETRALocaKey message_tutDisableStopBrake;
	public static readonly GARRETRALocaKey message_tutEnableKneeling;
	public static readonly GARRETRALocaKey message_tutEnableStopBrake;
	public static readonly GARRETRALocaKey message_tutEngageParkingBrake;
	public static readonly GARRETRALocaKey message_tutEnterCockpit;
	public static readonly GARRETRALocaKey message_tutEnterOffice;
	public static readonly GARRETRALocaKey message_tutExitCockpit;
	public static readonly GARRETRALocaKey message_tutFollowGuide;
	public static readonly GARRETRALocaKey message_tutGPSInfo;
	public static readonly GARRETRALocaKey message_tutGoToGuide;
	public static readonly GARRETRALocaKey message_tutLeftIndicator;
	public static readonly GARRETRALocaKey message_tutOpenAllDoors;
	public static readonly GARRETRALocaKey message_tutOpenDoorsFromOutside;
	public static readonly GARRETRALocaKey message_tutOpenFrontDoors;
	public static readonly GARRETRALocaKey message_tutReleaseParkingBrake;
	public static readonly GARRETRALocaKey message_tutRightIndicator;
	public static readonly GARRETRALocaKey message_tutTurnOffHeadlights;
	public static readonly GARRETRALocaKey message_tutTurnOffIgnition;
	public static readonly GARRETRALocaKey message_tutTurnOffInBusLights;
	public static readonly GARRETRALocaKey message_tutTurnOnHeadlights;
	public static readonly GARRETRALocaKey message_tutTurnOnIgnition;
	public static readonly GARRETRALocaKey message_tutTurnOnInBusLights;
	/// <summary>
	/// message_tutUnjamDoor heads three related fields, _closeDoor, _leverOff and _leverOn, because
	/// a name sorts before any longer name it prefixes; leverOff precedes leverOn by 'f' &lt; 'n'.
	/// </summary>
	public static readonly GARRETRALocaKey message_tutUnjamDoor;
	public static readonly GARRETRALocaKey message_tutUnjamDoor_closeDoor;
	public static readonly GARRETRALocaKey message_tutUnjamDoor_leverOff;
	public static readonly GARRETRALocaKey message_tutUnjamDoor_leverOn;
	public static readonly GARRETRALocaKey message_wrongBusstop;
	/// <summary>
	/// The mission_ block covers numbers 02 through 07, 41 fields in all. Each mission sorts its
	/// fields Description, Goal letters, Reward, Title, by 'D' &lt; 'G' &lt; 'R' &lt; 'T'. Missions
	/// 02 to 04 have goals A to D, 05 has A to E, and 06 and 07 have A to C.
	/// </summary>
	public static readonly GARRETRALocaKey mission_02_Description;
	public static readonly GARRETRALocaKey mission_02_GoalA;
	public static readonly GARRETRALocaKey mission_02_GoalB;
	public static readonly GARRETRALocaKey mission_02_GoalC;
	public static readonly GARRETRALocaKey mission_02_GoalD;
	public static readonly GARRETRALocaKey mission_02_Reward;
	public static readonly GARRETRALocaKey mission_02_Title;
	public static readonly GARRETRALocaKey mission_03_Description;
	public static readonly GARRETRALocaKey mission_03_GoalA;
	public static readonly GARRETRALocaKey mission_03_GoalB;
	public static readonly GARRETRALocaKey mission_03_GoalC;
	public static readonly GARRETRALocaKey mission_03_GoalD;
	public static readonly GARRETRALocaKey mission_03_Reward;
	public static readonly GARRETRALocaKey mission_03_Title;
	public static readonly GARRETRALocaKey mission_04_Description;
	public static readonly GARRETRALocaKey mission_04_GoalA;
	/// <summary>
	/// mission_04_GoalB_ carries a trailing underscore while GoalA, GoalC and GoalD of the same
	/// mission do not, so a use site must include it. In missions 05 to 07, the number of trailing
	/// underscores varies per goal from none to two, as in mission_06_GoalC__.
	/// </summary>
	public static readonly GARRETRALocaKey mission_04_GoalB_;
	public static readonly GARRETRALocaKey mission_04_GoalC;
	public static readonly GARRETRALocaKey mission_04_GoalD;
	public static readonly GARRETRALocaKey mission_04_Reward;
	public static readonly GARRETRALocaKey mission_04_Title;
	/// <summary>
	/// mission_05 has eight fields, the most of any mission here, because it adds GoalE_. Its goals
	/// B, C and E end in one underscore, and A and D end in none.
	/// </summary>
	public static readonly GARRETRALocaKey mission_05_Description;
	public static readonly GARRETRALocaKey mission_05_GoalA;
	public static readonly GARRETRALocaKey mission_05_GoalB_;
	public static readonly GARRETRALocaKey mission_05_GoalC_;
	public static readonly GARRETRALocaKey mission_05_GoalD;
	public static readonly GARRETRALocaKey mission_05_GoalE_;
	public static readonly GARRETRALocaKey mission_05_Reward;
	public static readonly GARRETRALocaKey mission_05_Title;
	/// <summary>
	/// mission_06 has six fields: Description, GoalA, GoalB_, GoalC__, Reward and Title.
	/// </summary>
	public static readonly GARRETRALocaKey mission_06_Description;
	public static readonly GARRETRALocaKey mission_06_GoalA;
	public static readonly GARRETRALocaKey mission_06_GoalB_;
	public static readonly GARRETRALocaKey mission_06_GoalC__;
	public static readonly GARRETRALocaKey mission_06_Reward;
	public static readonly GARRETRALocaKey mission_06_Title;
	/// <summary>
	/// mission_07's goals are GoalA__, GoalB__ and GoalC_. The vo_mission_07_ fields further down
	/// use the same mission number.
	/// </summary>
	public static readonly GARRETRALocaKey mission_07_Description;
	public static readonly GARRETRALocaKey mission_07_GoalA__;
	public static readonly GARRETRALocaKey mission_07_GoalB__;
	public static readonly GARRETRALocaKey mission_07_GoalC_;
	public static readonly GARRETRALocaKey mission_07_Reward;
	public static readonly GARRETRALocaKey mission_07_Title;
	/// <summary>
	/// The sidebar_ block has 37 fields: 22 whose suffix starts uppercase, from
	/// sidebar_ACchangeDenied to sidebar_WrongOneWay, then 15 lowercase ones from sidebar_accident
	/// to sidebar_trafficJam. A new uppercase suffix beginning with Z would still sort before
	/// sidebar_accident.
	/// </summary>
	public static readonly GARRETRALocaKey sidebar_ACchangeDenied;
	/// <summary>
	/// sidebar_ACchangeDenied, Granted and Missed differ at the letter after "ACchange" and sort D,
	/// G, M.
	/// </summary>
	public static readonly GARRETRALocaKey sidebar_ACchangeGranted;
	public static readonly GARRETRALocaKey sidebar_ACchangeMissed;
	public static readonly GARRETRALocaKey sidebar_BendyBusBroken;
	public static readonly GARRETRALocaKey sidebar_BusstopCleared;
	/// <summary>
	/// sidebar_BusstopPos0, 1 and 2 use single digits, so ordinal and numeric order agree up to 9.
	/// A Pos10 would sort between Pos1 and Pos2.
	/// </summary>
	public static readonly GARRETRALocaKey sidebar_BusstopPos0;
	public static readonly GARRETRALocaKey sidebar_BusstopPos1;
	public static readonly GARRETRALocaKey sidebar_BusstopPos2;
	/// <summary>
	/// sidebar_CoffeeDrunk and ui_tickevent_DrunkCoffee put the same two words in opposite order;
	/// each is its own identifier and must be named as declared.
	/// </summary>
	public static readonly GARRETRALocaKey sidebar_CoffeeDrunk;
	public static readonly GARRETRALocaKey sidebar_DrivingWithOpenDoor;
	/// <summary>
	/// sidebar_DrunkPassengerAccepted and Rejected share their subject with action_rejectDrunk and
	/// the vo_pax_drunk_ fields by name only; each is an independent field.
	/// </summary>
	public static readonly GARRETRALocaKey sidebar_DrunkPassengerAccepted;
	public static readonly GARRETRALocaKey sidebar_DrunkPassengerRejected;
	/// <summary>
	/// Outcome pairs sort by their last word: LateRunningIgnored before Waited, RampGranted before
	/// Ignored, and TroubleMakerDealt before Ignored, each decided at the first differing letter.
	/// </summary>
	public static readonly GARRETRALocaKey sidebar_LateRunningIgnored;
	public static readonly GARRETRALocaKey sidebar_LateRunningWaited;
	public static readonly GARRETRALocaKey sidebar_OffroadDriving;
	public static readonly GARRETRALocaKey sidebar_RampGranted;
	public static readonly GARRETRALocaKey sidebar_RampIgnored;
	public static readonly GARRETRALocaKey sidebar_SharpCorner;
	public static readonly GARRETRALocaKey sidebar_SpeedingComplaint;
	public static readonly GARRETRALocaKey sidebar_TroubleMakerDealt;
	public static readonly GARRETRALocaKey sidebar_TroubleMakerIgnored;
	public static readonly GARRETRALocaKey sidebar_WrongOneWay;
	/// <summary>
	/// sidebar_accident precedes sidebar_accidentNotAtFault by the prefix rule. The busstop fields
	/// that follow sort LittleLate, OnTime, VeryLate by 'L' &lt; 'O' &lt; 'V'.
	/// </summary>
	public static readonly GARRETRALocaKey sidebar_accident;
	public static readonly GARRETRALocaKey sidebar_accidentNotAtFault;
	public static readonly GARRETRALocaKey sidebar_busstopLittleLate;
	public static readonly GARRETRALocaKey sidebar_busstopOnTime;
	public static readonly GARRETRALocaKey sidebar_busstopVeryLate;
	public static readonly GARRETRALocaKey sidebar_indicatorBonus;
	/// <summary>
	/// sidebar_kneelingBonus sorts before sidebar_kneelingMalus because 'B' &lt; 'M'.
	/// </summary>
	public static readonly GARRETRALocaKey sidebar_kneelingBonus;
	public static readonly GARRETRALocaKey sidebar_kneelingMalus;
	public static readonly GARRETRALocaKey sidebar_moneyFromTicket;
	public static readonly GARRETRALocaKey sidebar_overRedLightFine;
	public static readonly GARRETRALocaKey sidebar_parcourDriveHitObstacle;
	public static readonly GARRETRALocaKey sidebar_passengersLeftBehind;
	public static readonly GARRETRALocaKey sidebar_skippedBusstop;
	public static readonly GARRETRALocaKey sidebar_speedingTicket;
	public static readonly GARRETRALocaKey sidebar_trafficJam;
	/// <summary>
	/// specialEvent_ has four names, Construction, HeavyTraffic, Holiday and Reroute, each followed
	/// directly by its Text variant because a name sorts before any longer name it prefixes.
	/// HeavyTraffic precedes Holiday by 'e' &lt; 'o'.
	/// </summary>
	public static readonly GARRETRALocaKey specialEvent_Construction;
	public static readonly GARRETRALocaKey specialEvent_ConstructionText;
	public static readonly GARRETRALocaKey specialEvent_HeavyTraffic;
	public static readonly GARRETRALocaKey specialEvent_HeavyTrafficText;
	public static readonly GARRETRALocaKey specialEvent_Holiday;
	public static readonly GARRETRALocaKey specialEvent_HolidayText;
	public static readonly GARRETRALocaKey specialEvent_Reroute;
	public static readonly GARRETRALocaKey specialEvent_RerouteText;
	/// <summary>
	/// The ui_ block, the largest prefix here, opens with ui_ApplyCustomizationToAll and ui_Reward
	/// because their suffixes start uppercase. Both sit before ui_abortDrive even though 'A' and
	/// 'a' are the same letter, since ordinal comparison uses char codes and does not fold case.
	/// </summary>
	public static readonly GARRETRALocaKey ui_ApplyCustomizationToAll;
	public static readonly GARRETRALocaKey ui_Reward;
	public static readonly GARRETRALocaKey ui_abortDrive;
	public static readonly GARRETRALocaKey ui_actionCamHint_;
	public static readonly GARRETRALocaKey ui_addDriver;
	public static readonly GARRETRALocaKey ui_ads;
	public static readonly GARRETRALocaKey ui_applications;
	public static readonly GARRETRALocaKey ui_apply;
	public static readonly GARRETRALocaKey ui_assignedToRoute;
	public static readonly GARRETRALocaKey ui_audio;
	public static readonly GARRETRALocaKey ui_back;
	/// <summary>
	/// ui_balance is followed directly by ui_balanceCap by the prefix rule. The Cap fields here are
	/// balanceCap, efficiencyCap, expensesCap, incomeCap and reputationCap, and of these, balance,
	/// efficiency and reputation also have a field without Cap.
	/// </summary>
	public static readonly GARRETRALocaKey ui_balance;
	public static readonly GARRETRALocaKey ui_balanceCap;
	public static readonly GARRETRALocaKey ui_bestRepResults;
	public static readonly GARRETRALocaKey ui_bestResultBy_;
	public static readonly GARRETRALocaKey ui_bestResults;
	public static readonly GARRETRALocaKey ui_best_drives;
	public static readonly GARRETRALocaKey ui_browseJobOffers;
	public static readonly GARRETRALocaKey ui_bulletinBoard;
	public static readonly GARRETRALocaKey ui_bulletinBoardDescription;
	public static readonly GARRETRALocaKey ui_busInterval;
	/// <summary>
	/// ui_busMaintainenceCost and ui_busPreview_maintainance spell the shared word differently;
	/// each must be named exactly as declared.
	/// </summary>
	public static readonly GARRETRALocaKey ui_busMaintainenceCost;
	public static readonly GARRETRALocaKey ui_busPanel_defaultStop;
	/// <summary>
	/// The eight ui_busPreview_ fields sort autoRamp, bendyBus, maintainance, no, seats, weight,
	/// year, yes. Ordinal order keeps no and yes apart, and year falls between weight and yes by
	/// 'a' &lt; 's'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_busPreview_autoRamp;
	public static readonly GARRETRALocaKey ui_busPreview_bendyBus;
	public static readonly GARRETRALocaKey ui_busPreview_maintainance;
	public static readonly GARRETRALocaKey ui_busPreview_no;
	public static readonly GARRETRALocaKey ui_busPreview_seats;
	public static readonly GARRETRALocaKey ui_busPreview_weight;
	public static readonly GARRETRALocaKey ui_busPreview_year;
	public static readonly GARRETRALocaKey ui_busPreview_yes;
	public static readonly GARRETRALocaKey ui_busSelection;
	public static readonly GARRETRALocaKey ui_buy;
	public static readonly GARRETRALocaKey ui_cancel;
	public static readonly GARRETRALocaKey ui_chooseAColor;
	public static readonly GARRETRALocaKey ui_chooseADecal;
	public static readonly GARRETRALocaKey ui_chooseALocation;
	/// <summary>
	/// ui_companyBillboard_header comes first, then ui_companyChangelog,
	/// ui_companyChangelogDescription and ui_companyChangelog_header: the bare name first, then
	/// Description before _header because 'D' &lt; '_'. The seven ui_companyEntry_ fields follow.
	/// </summary>
	public static readonly GARRETRALocaKey ui_companyBillboard_header;
	public static readonly GARRETRALocaKey ui_companyChangelog;
	public static readonly GARRETRALocaKey ui_companyChangelogDescription;
	public static readonly GARRETRALocaKey ui_companyChangelog_header;
	public static readonly GARRETRALocaKey ui_companyEntry_bussesOwned;
	public static readonly GARRETRALocaKey ui_companyEntry_districtsUnlocked;
	public static readonly GARRETRALocaKey ui_companyEntry_driversHired;
	public static readonly GARRETRALocaKey ui_companyEntry_lastSaved;
	public static readonly GARRETRALocaKey ui_companyEntry_online;
	public static readonly GARRETRALocaKey ui_companyEntry_reputationLvl;
	public static readonly GARRETRALocaKey ui_companyEntry_totalBalance;
	public static readonly GARRETRALocaKey ui_companyOffers;
	public static readonly GARRETRALocaKey ui_companyOffers_header;
	public static readonly GARRETRALocaKey ui_companyOffers_notSharedInfo;
	public static readonly GARRETRALocaKey ui_companyOnlineUpdate_error;
	public static readonly GARRETRALocaKey ui_companyOnlineUpdate_normal;
	public static readonly GARRETRALocaKey ui_companyOverview;
	public static readonly GARRETRALocaKey ui_confirm;
	public static readonly GARRETRALocaKey ui_congrats;
	public static readonly GARRETRALocaKey ui_controls;
	public static readonly GARRETRALocaKey ui_create;
	public static readonly GARRETRALocaKey ui_credits;
	public static readonly GARRETRALocaKey ui_currentObjective;
	public static readonly GARRETRALocaKey ui_currentRoute;
	public static readonly GARRETRALocaKey ui_currentRun;
	public static readonly GARRETRALocaKey ui_currentRunDescription;
	public static readonly GARRETRALocaKey ui_customizationChanged;
	public static readonly GARRETRALocaKey ui_customizationChangedDialogue;
	public static readonly GARRETRALocaKey ui_customize;
	public static readonly GARRETRALocaKey ui_dailyChallenge;
	public static readonly GARRETRALocaKey ui_decals;
	public static readonly GARRETRALocaKey ui_delete;
	public static readonly GARRETRALocaKey ui_delete_offer;
	public static readonly GARRETRALocaKey ui_deptInterests;
	public static readonly GARRETRALocaKey ui_dialog_controllerNoDefaultText;
	public static readonly GARRETRALocaKey ui_dialog_controllerNoDefaultTitle;
	public static readonly GARRETRALocaKey ui_dialog_controllerPresetsDesc;
	public static readonly GARRETRALocaKey ui_dialog_controllerPresetsNoneTooltip;
	public static readonly GARRETRALocaKey ui_dialog_controllerPresetsTitle;
	public static readonly GARRETRALocaKey ui_dialog_driverSelectionTitle;
	public static readonly GARRETRALocaKey ui_discard;
	public static readonly GARRETRALocaKey ui_done;
	public static readonly GARRETRALocaKey ui_drive;
	/// <summary>
	/// ui_driverCV_ holds three runs, education, experience and other, each numbered 0 to 9 with a
	/// single digit, 30 fields in all. Single digits keep ordinal and numeric order equal. A new
	/// education_10 would sort between education_1 and education_2, not after education_9.
	/// </summary>
	public static readonly GARRETRALocaKey ui_driverCV_education_0;
	public static readonly GARRETRALocaKey ui_driverCV_education_1;
	public static readonly GARRETRALocaKey ui_driverCV_education_2;
	public static readonly GARRETRALocaKey ui_driverCV_education_3;
	public static readonly GARRETRALocaKey ui_driverCV_education_4;
	public static readonly GARRETRALocaKey ui_driverCV_education_5;
	public static readonly GARRETRALocaKey ui_driverCV_education_6;
	public static readonly GARRETRALocaKey ui_driverCV_education_7;
	public static readonly GARRETRALocaKey ui_driverCV_education_8;
	public static readonly GARRETRALocaKey ui_driverCV_education_9;
	public static readonly GARRETRALocaKey ui_driverCV_experience_0;
	public static readonly GARRETRALocaKey ui_driverCV_experience_1;
	public static readonly GARRETRALocaKey ui_driverCV_experience_2;
	public static readonly GARRETRALocaKey ui_driverCV_experience_3;
	public static readonly GARRETRALocaKey ui_driverCV_experience_4;
	public static readonly GARRETRALocaKey ui_driverCV_experience_5;
	public static readonly GARRETRALocaKey ui_driverCV_experience_6;
	public static readonly GARRETRALocaKey ui_driverCV_experience_7;
	public static readonly GARRETRALocaKey ui_driverCV_experience_8;
	public static readonly GARRETRALocaKey ui_driverCV_experience_9;
	public static readonly GARRETRALocaKey ui_driverCV_other_0;
	public static readonly GARRETRALocaKey ui_driverCV_other_1;
	public static readonly GARRETRALocaKey ui_driverCV_other_2;
	public static readonly GARRETRALocaKey ui_driverCV_other_3;
	public static readonly GARRETRALocaKey ui_driverCV_other_4;
	public static readonly GARRETRALocaKey ui_driverCV_other_5;
	public static readonly GARRETRALocaKey ui_driverCV_other_6;
	public static readonly GARRETRALocaKey ui_driverCV_other_7;
	public static readonly GARRETRALocaKey ui_driverCV_other_8;
	public static readonly GARRETRALocaKey ui_driverCV_other_9;
	public static readonly GARRETRALocaKey ui_driverPreview_tick;
	public static readonly GARRETRALocaKey ui_driverSalaries;
	/// <summary>
	/// ui_driverSkill_0 to ui_driverSkill_5 are six fields under the same single-digit rule, so a
	/// _10 would land between _1 and _2.
	/// </summary>
	public static readonly GARRETRALocaKey ui_driverSkill_0;
	public static readonly GARRETRALocaKey ui_driverSkill_1;
	public static readonly GARRETRALocaKey ui_driverSkill_2;
	public static readonly GARRETRALocaKey ui_driverSkill_3;
	public static readonly GARRETRALocaKey ui_driverSkill_4;
	public static readonly GARRETRALocaKey ui_driverSkill_5;
	/// <summary>
	/// ui_drivers follows ui_driverSkill_5 and precedes ui_drives. After "ui_driver", 'S' (83) is
	/// below 's' (115), and "ui_drivers" against "ui_drives" is decided at 'r' &lt; 's'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_drivers;
	public static readonly GARRETRALocaKey ui_drives;
	public static readonly GARRETRALocaKey ui_earningsFromBusAds;
	public static readonly GARRETRALocaKey ui_efficiency;
	public static readonly GARRETRALocaKey ui_efficiencyCap;
	public static readonly GARRETRALocaKey ui_enter_company_name;
	public static readonly GARRETRALocaKey ui_exit;
	public static readonly GARRETRALocaKey ui_exitGame;
	public static readonly GARRETRALocaKey ui_exitToMainMenu;
	public static readonly GARRETRALocaKey ui_expensesCap;
	public static readonly GARRETRALocaKey ui_experience;
	public static readonly GARRETRALocaKey ui_fireCaps;
	public static readonly GARRETRALocaKey ui_friends;
	public static readonly GARRETRALocaKey ui_friendsOnly;
	public static readonly GARRETRALocaKey ui_game;
	public static readonly GARRETRALocaKey ui_global;
	public static readonly GARRETRALocaKey ui_graphics;
	/// <summary>
	/// The 35 ui_help fields fall under Bus, Gen, Multi, Perf and Rout, each subtopic with numbered
	/// entries and a _Title. Numbers come before _Title because digits are below 'T'. A topic-level
	/// key such as ui_helpBus_Title sorts after every ui_helpBusX key because '_' is above
	/// uppercase letters. Only Bus, Gen, Multi and Rout have such a topic-level key here.
	/// </summary>
	public static readonly GARRETRALocaKey ui_helpBusDash_01;
	public static readonly GARRETRALocaKey ui_helpBusDash_02;
	public static readonly GARRETRALocaKey ui_helpBusDash_03;
	public static readonly GARRETRALocaKey ui_helpBusDash_04;
	public static readonly GARRETRALocaKey ui_helpBusDash_05;
	public static readonly GARRETRALocaKey ui_helpBusDash_06;
	public static readonly GARRETRALocaKey ui_helpBusDash_07;
	public static readonly GARRETRALocaKey ui_helpBusDash_08;
	public static readonly GARRETRALocaKey ui_helpBusDash_Title;
	public static readonly GARRETRALocaKey ui_helpBusIgni_01;
	public static readonly GARRETRALocaKey ui_helpBusIgni_Title;
	public static readonly GARRETRALocaKey ui_helpBusStart_01;
	public static readonly GARRETRALocaKey ui_helpBusStart_Title;
	public static readonly GARRETRALocaKey ui_helpBusStops_01;
	public static readonly GARRETRALocaKey ui_helpBusStops_Title;
	public static readonly GARRETRALocaKey ui_helpBus_Title;
	public static readonly GARRETRALocaKey ui_helpGenMoney_01;
	public static readonly GARRETRALocaKey ui_helpGenMoney_Title;
	public static readonly GARRETRALocaKey ui_helpGenRep_01;
	public static readonly GARRETRALocaKey ui_helpGenRep_Title;
	public static readonly GARRETRALocaKey ui_helpGen_Title;
	public static readonly GARRETRALocaKey ui_helpMultiOffered_01;
	public static readonly GARRETRALocaKey ui_helpMultiOffered_Title;
	public static readonly GARRETRALocaKey ui_helpMultiShare_01;
	public static readonly GARRETRALocaKey ui_helpMultiShare_Title;
	public static readonly GARRETRALocaKey ui_helpMulti_Title;
	public static readonly GARRETRALocaKey ui_helpPerfStop_01;
	public static readonly GARRETRALocaKey ui_helpPerfStop_Title;
	public static readonly GARRETRALocaKey ui_helpRoutActive_01;
	public static readonly GARRETRALocaKey ui_helpRoutActive_Title;
	public static readonly GARRETRALocaKey ui_helpRoutCreate_01;
	public static readonly GARRETRALocaKey ui_helpRoutCreate_Title;
	public static readonly GARRETRALocaKey ui_helpRoutDrives_01;
	public static readonly GARRETRALocaKey ui_helpRoutDrives_Title;
	public static readonly GARRETRALocaKey ui_helpRout_Title;
	public static readonly GARRETRALocaKey ui_hireCaps;
	public static readonly GARRETRALocaKey ui_incomeCap;
	public static readonly GARRETRALocaKey ui_invite_friend;
	public static readonly GARRETRALocaKey ui_invite_friend_desc;
	/// <summary>
	/// ui_jobOffer and ui_joboffer_completed differ in the case of one letter, so they are distinct
	/// identifiers. 'O' (79) below 'o' (111) puts ui_jobOffer first, and ui_joiningCompany follows
	/// both because "job" sorts before "joi" ('b' &lt; 'i').
	/// </summary>
	public static readonly GARRETRALocaKey ui_jobOffer;
	public static readonly GARRETRALocaKey ui_joboffer_completed;
	public static readonly GARRETRALocaKey ui_joboffer_completed_negative;
	public static readonly GARRETRALocaKey ui_joiningCompany;
	/// <summary>
	/// ui_lastTick heads ui_lastTick_drivingPlayer, _joboffer and _week by the prefix rule.
	/// </summary>
	public static readonly GARRETRALocaKey ui_lastTick;
	public static readonly GARRETRALocaKey ui_lastTick_drivingPlayer;
	public static readonly GARRETRALocaKey ui_lastTick_joboffer;
	public static readonly GARRETRALocaKey ui_lastTick_week;
	/// <summary>
	/// ui_leaderboardsNotAvailableMod precedes ui_level since, after "ui_le", 'a' &lt; 'v'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_leaderboardsNotAvailableMod;
	public static readonly GARRETRALocaKey ui_level;
	public static readonly GARRETRALocaKey ui_load;
	public static readonly GARRETRALocaKey ui_loading;
	/// <summary>
	/// ui_loadingscreenMessage_01 to _11 are padded to two digits, so _10 and _11 follow _09 as
	/// they would numerically. ui_loadingscreenMessage_Tutorial ends the run of twelve because
	/// digits sort below 'T'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_01;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_02;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_03;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_04;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_05;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_06;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_07;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_08;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_09;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_10;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_11;
	public static readonly GARRETRALocaKey ui_loadingscreenMessage_Tutorial;
	public static readonly GARRETRALocaKey ui_map;
	public static readonly GARRETRALocaKey ui_mapDescription;
	/// <summary>
	/// ui_moddingMenu precedes its three _ subkeys by the prefix rule, and those sort description,
	/// stillUpdating, turnAllOff.
	/// </summary>
	public static readonly GARRETRALocaKey ui_moddingMenu;
	public static readonly GARRETRALocaKey ui_moddingMenu_description;
	public static readonly GARRETRALocaKey ui_moddingMenu_stillUpdating;
	public static readonly GARRETRALocaKey ui_moddingMenu_turnAllOff;
	public static readonly GARRETRALocaKey ui_myBusses;
	public static readonly GARRETRALocaKey ui_myDrivers;
	public static readonly GARRETRALocaKey ui_name;
	public static readonly GARRETRALocaKey ui_nameOfOffer;
	public static readonly GARRETRALocaKey ui_new_company;
	public static readonly GARRETRALocaKey ui_nextLevelUnlocks;
	public static readonly GARRETRALocaKey ui_no;
	public static readonly GARRETRALocaKey ui_noDataAvailable;
	public static readonly GARRETRALocaKey ui_notDrivenDisclaimer;
	public static readonly GARRETRALocaKey ui_npcDriverToNextLevel;
	/// <summary>
	/// ui_offer and ui_offerAsVerb come before ui_offers_city, ui_offers_jobName and
	/// ui_offers_nrOfStops, because 'A' (65) is below 's' (115) after "ui_offer".
	/// </summary>
	public static readonly GARRETRALocaKey ui_offer;
	public static readonly GARRETRALocaKey ui_offerAsVerb;
	public static readonly GARRETRALocaKey ui_offers_city;
	public static readonly GARRETRALocaKey ui_offers_jobName;
	public static readonly GARRETRALocaKey ui_offers_nrOfStops;
	public static readonly GARRETRALocaKey ui_ok;
	public static readonly GARRETRALocaKey ui_paintJob;
	public static readonly GARRETRALocaKey ui_perWeek;
	public static readonly GARRETRALocaKey ui_quickMenu_header;
	/// <summary>
	/// ui_quickMenu_navigation__ ends in two underscores; ui_quickStart follows the quickMenu_
	/// fields because 'M' &lt; 'S'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_quickMenu_navigation__;
	public static readonly GARRETRALocaKey ui_quickStart;
	public static readonly GARRETRALocaKey ui_realismMode;
	public static readonly GARRETRALocaKey ui_reputation;
	public static readonly GARRETRALocaKey ui_reputationCap;
	public static readonly GARRETRALocaKey ui_resetBus;
	public static readonly GARRETRALocaKey ui_resumeGame;
	public static readonly GARRETRALocaKey ui_reverseRoute;
	public static readonly GARRETRALocaKey ui_routeCreationInProgress;
	public static readonly GARRETRALocaKey ui_routeIncome;
	public static readonly GARRETRALocaKey ui_routePlanner;
	public static readonly GARRETRALocaKey ui_routeTime;
	public static readonly GARRETRALocaKey ui_save;
	public static readonly GARRETRALocaKey ui_saveAndExitGame;
	public static readonly GARRETRALocaKey ui_saveAndExitToMainMenu;
	public static readonly GARRETRALocaKey ui_scaleDecal;
	/// <summary>
	/// ui_selection_none precedes ui_selection_noneSelected by the prefix rule.
	/// </summary>
	public static readonly GARRETRALocaKey ui_selection_none;
	public static readonly GARRETRALocaKey ui_selection_noneSelected;
	public static readonly GARRETRALocaKey ui_sell;
	public static readonly GARRETRALocaKey ui_send;
	public static readonly GARRETRALocaKey ui_session;
	/// <summary>
	/// ui_settings_ holds 116 fields. Sub-prefixes such as controls_, dialog_, display_,
	/// forceFeedback_ and quality_ sort among plain names by their first differing character. So
	/// fields with a common word are spread out: ambientVolume comes first, while masterVolume,
	/// musicVolume, sfxVolume and speechVolume appear much later.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_ambientVolume;
	public static readonly GARRETRALocaKey ui_settings_anonData;
	public static readonly GARRETRALocaKey ui_settings_antiAliasing;
	public static readonly GARRETRALocaKey ui_settings_bloom;
	public static readonly GARRETRALocaKey ui_settings_carFlares;
	/// <summary>
	/// The ui_settings_control fields with an uppercase letter after "control" (ButtonUnbound,
	/// Dialogue_, Header_, Reset and the Separator ones) order B, D, H, R, S. The Dialogue_ and
	/// Header_ subkeys then sort by the prefix rule.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_controlButtonUnbound;
	public static readonly GARRETRALocaKey ui_settings_controlDialogue_Text;
	public static readonly GARRETRALocaKey ui_settings_controlDialogue_Title;
	public static readonly GARRETRALocaKey ui_settings_controlHeader_controlEntry;
	public static readonly GARRETRALocaKey ui_settings_controlHeader_key01;
	public static readonly GARRETRALocaKey ui_settings_controlHeader_key02;
	public static readonly GARRETRALocaKey ui_settings_controlReset;
	/// <summary>
	/// The six controlSeparator_ fields and the single controlSeperator_axes differ at the letter
	/// after "controlSep", where 'a' &lt; 'e' puts all controlSeparator_ fields first. Any use of
	/// the axes field must keep its e spelling.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_controlSeparator_axesGlobal;
	public static readonly GARRETRALocaKey ui_settings_controlSeparator_axesJoysticks;
	public static readonly GARRETRALocaKey ui_settings_controlSeparator_drive;
	public static readonly GARRETRALocaKey ui_settings_controlSeparator_forceFeedback;
	public static readonly GARRETRALocaKey ui_settings_controlSeparator_general;
	public static readonly GARRETRALocaKey ui_settings_controlSeparator_ui;
	public static readonly GARRETRALocaKey ui_settings_controlSeperator_axes;
	/// <summary>
	/// ui_settings_controllerSelection follows those because, after "control", lowercase 'l' (108)
	/// is above uppercase 'S'. Then controller_keyboard follows by 'S' &lt; '_', and
	/// controlsTexts_deadzone, _invert and _sensitivity follow by 'l' &lt; 's'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_controllerSelection;
	public static readonly GARRETRALocaKey ui_settings_controller_keyboard;
	public static readonly GARRETRALocaKey ui_settings_controlsTexts_deadzone;
	public static readonly GARRETRALocaKey ui_settings_controlsTexts_invert;
	public static readonly GARRETRALocaKey ui_settings_controlsTexts_sensitivity;
	/// <summary>
	/// Every one of the 57 ui_settings_controls_ fields has an uppercase letter after the
	/// underscore, so they sort as one block in A to Z order. Forward precedes ForwardAxis, Left
	/// precedes LeftIndicator, and ScrollDown and ScrollUp follow Scroll by the prefix rule.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_controls_ActionCam;
	public static readonly GARRETRALocaKey ui_settings_controls_AutomatedRamp;
	public static readonly GARRETRALocaKey ui_settings_controls_Backward;
	public static readonly GARRETRALocaKey ui_settings_controls_Brake;
	public static readonly GARRETRALocaKey ui_settings_controls_BusstopBrake;
	public static readonly GARRETRALocaKey ui_settings_controls_Cashier;
	public static readonly GARRETRALocaKey ui_settings_controls_ChangeCameraMode;
	public static readonly GARRETRALocaKey ui_settings_controls_Confirm;
	public static readonly GARRETRALocaKey ui_settings_controls_CruiseControl;
	public static readonly GARRETRALocaKey ui_settings_controls_CycleIgnition;
	public static readonly GARRETRALocaKey ui_settings_controls_EngineToggle;
	public static readonly GARRETRALocaKey ui_settings_controls_ExitVehicle;
	public static readonly GARRETRALocaKey ui_settings_controls_Forward;
	public static readonly GARRETRALocaKey ui_settings_controls_ForwardAxis;
	public static readonly GARRETRALocaKey ui_settings_controls_GearDown;
	public static readonly GARRETRALocaKey ui_settings_controls_GearUp;
	public static readonly GARRETRALocaKey ui_settings_controls_HandBrake;
	public static readonly GARRETRALocaKey ui_settings_controls_Interact;
	public static readonly GARRETRALocaKey ui_settings_controls_Kneeling;
	public static readonly GARRETRALocaKey ui_settings_controls_LateralAxis;
	public static readonly GARRETRALocaKey ui_settings_controls_Left;
	public static readonly GARRETRALocaKey ui_settings_controls_LeftIndicator;
	public static readonly GARRETRALocaKey ui_settings_controls_LightSwitch;
	public static readonly GARRETRALocaKey ui_settings_controls_LockScreen;
	/// <summary>
	/// The Look fields run LookAtLeftMirror, LookAtRightMirror, LookDown, LookLeft, LookRight,
	/// LookUp, LookX, LookY: uppercase 'A' after "Look" is lowest, then D, L, R, U, X, Y.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_controls_LookAtLeftMirror;
	public static readonly GARRETRALocaKey ui_settings_controls_LookAtRightMirror;
	public static readonly GARRETRALocaKey ui_settings_controls_LookDown;
	public static readonly GARRETRALocaKey ui_settings_controls_LookLeft;
	public static readonly GARRETRALocaKey ui_settings_controls_LookRight;
	public static readonly GARRETRALocaKey ui_settings_controls_LookUp;
	public static readonly GARRETRALocaKey ui_settings_controls_LookX;
	public static readonly GARRETRALocaKey ui_settings_controls_LookY;
	public static readonly GARRETRALocaKey ui_settings_controls_Map;
	public static readonly GARRETRALocaKey ui_settings_controls_Menu;
	public static readonly GARRETRALocaKey ui_settings_controls_MirrorView;
	/// <summary>
	/// OpenAllDoors, OpenFrontDoors, OpenMiddleDoors and OpenRearDoors sort A, F, M, R after
	/// "Open".
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_controls_OpenAllDoors;
	public static readonly GARRETRALocaKey ui_settings_controls_OpenFrontDoors;
	public static readonly GARRETRALocaKey ui_settings_controls_OpenMiddleDoors;
	public static readonly GARRETRALocaKey ui_settings_controls_OpenRearDoors;
	public static readonly GARRETRALocaKey ui_settings_controls_ParkingBrake;
	/// <summary>
	/// QuickMenuDown, QuickMenuSelect and QuickMenuUp sort D, S, U, while ToggleQuickMenu sits
	/// under T, well below them.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_controls_QuickMenuDown;
	public static readonly GARRETRALocaKey ui_settings_controls_QuickMenuSelect;
	public static readonly GARRETRALocaKey ui_settings_controls_QuickMenuUp;
	public static readonly GARRETRALocaKey ui_settings_controls_Right;
	public static readonly GARRETRALocaKey ui_settings_controls_RightIndicator;
	public static readonly GARRETRALocaKey ui_settings_controls_Scroll;
	public static readonly GARRETRALocaKey ui_settings_controls_ScrollDown;
	public static readonly GARRETRALocaKey ui_settings_controls_ScrollUp;
	public static readonly GARRETRALocaKey ui_settings_controls_SoundHorn;
	public static readonly GARRETRALocaKey ui_settings_controls_Sprint;
	public static readonly GARRETRALocaKey ui_settings_controls_SteerLeft;
	public static readonly GARRETRALocaKey ui_settings_controls_SteerRight;
	public static readonly GARRETRALocaKey ui_settings_controls_SteeringWheelAxis;
	public static readonly GARRETRALocaKey ui_settings_controls_ToggleQuickMenu;
	public static readonly GARRETRALocaKey ui_settings_controls_TurnIgnitionLeft;
	public static readonly GARRETRALocaKey ui_settings_controls_TurnIgnitionRight;
	public static readonly GARRETRALocaKey ui_settings_controls_WarningLight;
	/// <summary>
	/// ui_settings_dialog_conflictKeyBinding_ and _resetKeyBinding_ each have Text before Title by
	/// 'e' &lt; 'i'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_dialog_conflictKeyBinding_Text;
	public static readonly GARRETRALocaKey ui_settings_dialog_conflictKeyBinding_Title;
	public static readonly GARRETRALocaKey ui_settings_dialog_resetKeyBinding_Text;
	public static readonly GARRETRALocaKey ui_settings_dialog_resetKeyBinding_Title;
	/// <summary>
	/// ui_settings_displayMode precedes display_fullscreen and display_windowed because 'M' &lt;
	/// '_'; fullscreen precedes windowed by 'f' &lt; 'w'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_displayMode;
	public static readonly GARRETRALocaKey ui_settings_display_fullscreen;
	public static readonly GARRETRALocaKey ui_settings_display_windowed;
	public static readonly GARRETRALocaKey ui_settings_driveHelper;
	/// <summary>
	/// ui_settings_forceFeedback heads six subkeys by the prefix rule: collisionForces,
	/// collisionThreshold, damping, overallForce, wheelForces and wheelRange.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_forceFeedback;
	public static readonly GARRETRALocaKey ui_settings_forceFeedback_collisionForces;
	public static readonly GARRETRALocaKey ui_settings_forceFeedback_collisionThreshold;
	public static readonly GARRETRALocaKey ui_settings_forceFeedback_damping;
	public static readonly GARRETRALocaKey ui_settings_forceFeedback_overallForce;
	public static readonly GARRETRALocaKey ui_settings_forceFeedback_wheelForces;
	public static readonly GARRETRALocaKey ui_settings_forceFeedback_wheelRange;
	/// <summary>
	/// ui_settings_fov precedes fov_first and fov_third by the same rule.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_fov;
	public static readonly GARRETRALocaKey ui_settings_fov_first;
	public static readonly GARRETRALocaKey ui_settings_fov_third;
	public static readonly GARRETRALocaKey ui_settings_highlightInteractors;
	public static readonly GARRETRALocaKey ui_settings_masterVolume;
	public static readonly GARRETRALocaKey ui_settings_musicVolume;
	public static readonly GARRETRALocaKey ui_settings_pedestrians;
	public static readonly GARRETRALocaKey ui_settings_qualitySettings;
	/// <summary>
	/// The five quality_ fields sort high, low, medium, minimum, veryHigh. That order is
	/// alphabetical, not the ranking the words suggest, so code that lists levels by rank cannot
	/// take that order from the declarations.
	/// </summary>
	public static readonly GARRETRALocaKey ui_settings_quality_high;
	public static readonly GARRETRALocaKey ui_settings_quality_low;
	public static readonly GARRETRALocaKey ui_settings_quality_medium;
	public static readonly GARRETRALocaKey ui_settings_quality_minimum;
	public static readonly GARRETRALocaKey ui_settings_quality_veryHigh;
	public static readonly GARRETRALocaKey ui_settings_resolution;
	public static readonly GARRETRALocaKey ui_settings_sfxVolume;
	public static readonly GARRETRALocaKey ui_settings_speechVolume;
	public static readonly GARRETRALocaKey ui_settings_ssao;
	public static readonly GARRETRALocaKey ui_settings_subtitles;
	public static readonly GARRETRALocaKey ui_settings_updateMirrors;
	public static readonly GARRETRALocaKey ui_settings_viewDistance;
	/// <summary>
	/// ui_share_company, ui_share_company_desc and ui_sharedCompany sort that way because, after
	/// "ui_share", '_' (95) is below 'd' (100). "ui_shared" is then below "ui_shareh" by 'd' &lt;
	/// 'h'. ui_shareholders__ precedes ui_shareholders_banned because its second underscore (95) is
	/// below 'b' (98).
	/// </summary>
	public static readonly GARRETRALocaKey ui_share_company;
	public static readonly GARRETRALocaKey ui_share_company_desc;
	public static readonly GARRETRALocaKey ui_sharedCompany;
	public static readonly GARRETRALocaKey ui_shareholders__;
	public static readonly GARRETRALocaKey ui_shareholders_banned;
	public static readonly GARRETRALocaKey ui_shareholders_info;
	public static readonly GARRETRALocaKey ui_shareholders_offline;
	public static readonly GARRETRALocaKey ui_shareholders_online;
	public static readonly GARRETRALocaKey ui_shop;
	/// <summary>
	/// ui_statistics_ holds 29 fields. biWeeklyBoards, globalBoards and monthlyBoards are each
	/// followed directly by a _desc variant, and leaderboard_multiplayer, _singleplayer and
	/// _updating sit together by their shared prefix.
	/// </summary>
	public static readonly GARRETRALocaKey ui_statistics_accidents;
	public static readonly GARRETRALocaKey ui_statistics_accumulatedDelay;
	public static readonly GARRETRALocaKey ui_statistics_biWeeklyBoards;
	public static readonly GARRETRALocaKey ui_statistics_biWeeklyBoards_desc;
	public static readonly GARRETRALocaKey ui_statistics_coffeesConsumed;
	public static readonly GARRETRALocaKey ui_statistics_companyStatistics;
	public static readonly GARRETRALocaKey ui_statistics_drivenKilometers;
	public static readonly GARRETRALocaKey ui_statistics_everyone;
	public static readonly GARRETRALocaKey ui_statistics_friends;
	public static readonly GARRETRALocaKey ui_statistics_globalBoards;
	public static readonly GARRETRALocaKey ui_statistics_globalBoards_desc;
	public static readonly GARRETRALocaKey ui_statistics_hiredDrivers;
	public static readonly GARRETRALocaKey ui_statistics_hornSounded;
	public static readonly GARRETRALocaKey ui_statistics_jumpedRedLights;
	public static readonly GARRETRALocaKey ui_statistics_leaderboard_multiplayer;
	public static readonly GARRETRALocaKey ui_statistics_leaderboard_singleplayer;
	public static readonly GARRETRALocaKey ui_statistics_leaderboard_updating;
	public static readonly GARRETRALocaKey ui_statistics_monthlyBoards;
	public static readonly GARRETRALocaKey ui_statistics_monthlyBoards_desc;
	public static readonly GARRETRALocaKey ui_statistics_ownedBusses;
	public static readonly GARRETRALocaKey ui_statistics_passengersTransported;
	public static readonly GARRETRALocaKey ui_statistics_rank;
	public static readonly GARRETRALocaKey ui_statistics_routeNetworkLength;
	public static readonly GARRETRALocaKey ui_statistics_routeNo;
	public static readonly GARRETRALocaKey ui_statistics_score;
	public static readonly GARRETRALocaKey ui_statistics_speedingTickets;
	public static readonly GARRETRALocaKey ui_statistics_totalAccidentCosts;
	public static readonly GARRETRALocaKey ui_statistics_totalBusStopStops;
	public static readonly GARRETRALocaKey ui_statistics_unlockedDistricts;
	public static readonly GARRETRALocaKey ui_synchingCompany;
	/// <summary>
	/// Every one of the 23 ui_tickevent_ suffixes starts uppercase. Several share a subject with a
	/// sidebar_ field under a different spelling, such as ui_tickevent_SharpCornering and
	/// sidebar_SharpCorner; the two sets are separate fields.
	/// </summary>
	public static readonly GARRETRALocaKey ui_tickevent_Accident;
	public static readonly GARRETRALocaKey ui_tickevent_BendyBusBroken;
	public static readonly GARRETRALocaKey ui_tickevent_CashierHandling;
	public static readonly GARRETRALocaKey ui_tickevent_ClearBusstop;
	public static readonly GARRETRALocaKey ui_tickevent_DrunkCoffee;
	public static readonly GARRETRALocaKey ui_tickevent_HarshBreaking;
	public static readonly GARRETRALocaKey ui_tickevent_IndicatorUsedBusstop;
	public static readonly GARRETRALocaKey ui_tickevent_KneltWhileDriving;
	public static readonly GARRETRALocaKey ui_tickevent_LeavePassengersBehind;
	public static readonly GARRETRALocaKey ui_tickevent_OffroadDriving;
	public static readonly GARRETRALocaKey ui_tickevent_OverRedLight;
	public static readonly GARRETRALocaKey ui_tickevent_PassengerRequests;
	public static readonly GARRETRALocaKey ui_tickevent_PerfectBusStop;
	public static readonly GARRETRALocaKey ui_tickevent_SharpCornering;
	public static readonly GARRETRALocaKey ui_tickevent_SkippedBusstop;
	public static readonly GARRETRALocaKey ui_tickevent_SpeedingComplaint;
	public static readonly GARRETRALocaKey ui_tickevent_SpeedingTicket;
	public static readonly GARRETRALocaKey ui_tickevent_Ticket;
	public static readonly GARRETRALocaKey ui_tickevent_UnjammedDoor;
	public static readonly GARRETRALocaKey ui_tickevent_WellKnelt;
	/// <summary>
	/// ui_tickevent_WrongBusstop, WrongBusstopOrder and WrongOneWayDir sort by the prefix rule and
	/// then 'B' &lt; 'O'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_tickevent_WrongBusstop;
	public static readonly GARRETRALocaKey ui_tickevent_WrongBusstopOrder;
	public static readonly GARRETRALocaKey ui_tickevent_WrongOneWayDir;
	/// <summary>
	/// Each of the 64 ui_tooltip_ fields has a lowercase-initial suffix. The bus ones run busBuy,
	/// busCost, busCustomization, busCustomizationCancel, busCustomizationConfirm, busSell,
	/// busTooExpensive, then busses, because every uppercase letter after "bus" sorts below 's'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_tooltip_addNewDriver;
	public static readonly GARRETRALocaKey ui_tooltip_billboard;
	public static readonly GARRETRALocaKey ui_tooltip_busBuy;
	public static readonly GARRETRALocaKey ui_tooltip_busCost;
	public static readonly GARRETRALocaKey ui_tooltip_busCustomization;
	public static readonly GARRETRALocaKey ui_tooltip_busCustomizationCancel;
	public static readonly GARRETRALocaKey ui_tooltip_busCustomizationConfirm;
	public static readonly GARRETRALocaKey ui_tooltip_busSell;
	public static readonly GARRETRALocaKey ui_tooltip_busTooExpensive;
	public static readonly GARRETRALocaKey ui_tooltip_busses;
	public static readonly GARRETRALocaKey ui_tooltip_cannotLoadOnlineCompany;
	public static readonly GARRETRALocaKey ui_tooltip_challengeProgress;
	public static readonly GARRETRALocaKey ui_tooltip_cityMap;
	public static readonly GARRETRALocaKey ui_tooltip_close;
	public static readonly GARRETRALocaKey ui_tooltip_companyBalance;
	public static readonly GARRETRALocaKey ui_tooltip_companyOverview;
	public static readonly GARRETRALocaKey ui_tooltip_constructionSite;
	public static readonly GARRETRALocaKey ui_tooltip_createRoute;
	public static readonly GARRETRALocaKey ui_tooltip_currentLevel;
	public static readonly GARRETRALocaKey ui_tooltip_currentRun;
	/// <summary>
	/// The dialog tooltips sort Drive, FriendsOnly, Offer, Quickstart, ReverseRoute,
	/// ReverseRouteOffer; the last follows ReverseRoute by the prefix rule.
	/// </summary>
	public static readonly GARRETRALocaKey ui_tooltip_dialogDrive;
	public static readonly GARRETRALocaKey ui_tooltip_dialogFriendsOnly;
	public static readonly GARRETRALocaKey ui_tooltip_dialogOffer;
	public static readonly GARRETRALocaKey ui_tooltip_dialogQuickstart;
	public static readonly GARRETRALocaKey ui_tooltip_dialogReverseRoute;
	public static readonly GARRETRALocaKey ui_tooltip_dialogReverseRouteOffer;
	public static readonly GARRETRALocaKey ui_tooltip_drive;
	public static readonly GARRETRALocaKey ui_tooltip_driverCostWeek;
	public static readonly GARRETRALocaKey ui_tooltip_driverFire;
	public static readonly GARRETRALocaKey ui_tooltip_driverHire;
	public static readonly GARRETRALocaKey ui_tooltip_drivers;
	public static readonly GARRETRALocaKey ui_tooltip_help;
	public static readonly GARRETRALocaKey ui_tooltip_locked;
	public static readonly GARRETRALocaKey ui_tooltip_mainMenu;
	public static readonly GARRETRALocaKey ui_tooltip_map;
	/// <summary>
	/// ui_tooltip_moddingOptions precedes ui_tooltip_modding_decreasePrio and _increasePrio because
	/// 'O' &lt; '_'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_tooltip_moddingOptions;
	public static readonly GARRETRALocaKey ui_tooltip_modding_decreasePrio;
	public static readonly GARRETRALocaKey ui_tooltip_modding_increasePrio;
	public static readonly GARRETRALocaKey ui_tooltip_money;
	/// <summary>
	/// ui_tooltip_npcDriverLevelUp_ writes LevelUp with capital U, while the dlg_npcDriverLevelup_
	/// fields use lowercase u; each spelling must be matched exactly.
	/// </summary>
	public static readonly GARRETRALocaKey ui_tooltip_npcDriverLevelUp_;
	public static readonly GARRETRALocaKey ui_tooltip_numberUnlockedBusses;
	public static readonly GARRETRALocaKey ui_tooltip_numberUnlockedDrivers;
	public static readonly GARRETRALocaKey ui_tooltip_offer;
	public static readonly GARRETRALocaKey ui_tooltip_playerLimit;
	public static readonly GARRETRALocaKey ui_tooltip_quickStart;
	public static readonly GARRETRALocaKey ui_tooltip_quitGame;
	public static readonly GARRETRALocaKey ui_tooltip_realismMode;
	public static readonly GARRETRALocaKey ui_tooltip_renameBus;
	public static readonly GARRETRALocaKey ui_tooltip_renameDriver;
	public static readonly GARRETRALocaKey ui_tooltip_reverseDrive;
	public static readonly GARRETRALocaKey ui_tooltip_routeEditor;
	public static readonly GARRETRALocaKey ui_tooltip_scale;
	public static readonly GARRETRALocaKey ui_tooltip_settings;
	public static readonly GARRETRALocaKey ui_tooltip_settingsUpdateMirrors;
	public static readonly GARRETRALocaKey ui_tooltip_statistics;
	public static readonly GARRETRALocaKey ui_tooltip_trafficJam;
	public static readonly GARRETRALocaKey ui_tooltip_unassignDriver;
	/// <summary>
	/// The six ui_tooltip_unlocked fields, Ad, Bus, Color, Decal, Driver and Garage, sort by their
	/// uppercase first letter.
	/// </summary>
	public static readonly GARRETRALocaKey ui_tooltip_unlockedAd;
	public static readonly GARRETRALocaKey ui_tooltip_unlockedBus;
	public static readonly GARRETRALocaKey ui_tooltip_unlockedColor;
	public static readonly GARRETRALocaKey ui_tooltip_unlockedDecal;
	public static readonly GARRETRALocaKey ui_tooltip_unlockedDriver;
	public static readonly GARRETRALocaKey ui_tooltip_unlockedGarage;
	public static readonly GARRETRALocaKey ui_tooltip_warningRouteNotActive;
	public static readonly GARRETRALocaKey ui_totalEarnedDrive;
	public static readonly GARRETRALocaKey ui_totalIncome;
	public static readonly GARRETRALocaKey ui_totalReputationPerformance;
	/// <summary>
	/// The 15 ui_tut_ fields sort by suffix. The seven click ones sit together, with
	/// clickOnBusToPosition before the clickTo fields by 'O' &lt; 'T'; chooseAColor, chooseADecal
	/// and chooseASlot precede chooseColorAndConfirm by 'A' &lt; 'C'.
	/// </summary>
	public static readonly GARRETRALocaKey ui_tut_addAtLeastThreeStops;
	public static readonly GARRETRALocaKey ui_tut_chooseAColor;
	public static readonly GARRETRALocaKey ui_tut_chooseADecal;
	public static readonly GARRETRALocaKey ui_tut_chooseASlot;
	public static readonly GARRETRALocaKey ui_tut_chooseColorAndConfirm;
	public static readonly GARRETRALocaKey ui_tut_clickOnBusToPosition;
	public static readonly GARRETRALocaKey ui_tut_clickToAddRemoveStation;
	public static readonly GARRETRALocaKey ui_tut_clickToCreateRoute;
	public static readonly GARRETRALocaKey ui_tut_clickToCustomize;
	public static readonly GARRETRALocaKey ui_tut_clickToEdit;
	public static readonly GARRETRALocaKey ui_tut_clickToEndEditing;
	public static readonly GARRETRALocaKey ui_tut_clickToSelect;
	public static readonly GARRETRALocaKey ui_tut_dragToReorder;
	public static readonly GARRETRALocaKey ui_tut_seeBusShop;
	public static readonly GARRETRALocaKey ui_tut_seeOwnedBusses;
	/// <summary>
	/// ui_yes precedes ui_youEarned by 'e' &lt; 'o', and ui_youEarned precedes ui_youEarned_route
	/// by the prefix rule.
	/// </summary>
	public static readonly GARRETRALocaKey ui_video;
	public static readonly GARRETRALocaKey ui_yes;
	public static readonly GARRETRALocaKey ui_youEarned;
	public static readonly GARRETRALocaKey ui_youEarned_route;
	public static readonly GARRETRALocaKey ui_youPerformed;
	/// <summary>
	/// visuals_ambulance and visuals_police are the two visuals_ fields here; 'i' &lt; 'o' puts
	/// them just before the vo_ block.
	/// </summary>
	public static readonly GARRETRALocaKey visuals_ambulance;
	public static readonly GARRETRALocaKey visuals_police;
	/// <summary>
	/// The 43 vo_background_convo fields are numbered 01 to 13 with suffixes A1, A2, B1 and B2, and
	/// since A sorts before B and 1 before 2, a conversation runs A1, A2, B1, B2. Sets differ in
	/// size: convo09 has only A1 and B1, convo11 only B1 and B2, and 01, 02, 04, 07 and 13 stop at
	/// B1.
	/// </summary>
	public static readonly GARRETRALocaKey vo_background_convo01_A1;
	public static readonly GARRETRALocaKey vo_background_convo01_A2;
	public static readonly GARRETRALocaKey vo_background_convo01_B1;
	public static readonly GARRETRALocaKey vo_background_convo02_A1;
	public static readonly GARRETRALocaKey vo_background_convo02_A2;
	public static readonly GARRETRALocaKey vo_background_convo02_B1;
	public static readonly GARRETRALocaKey vo_background_convo03_A1;
	public static readonly GARRETRALocaKey vo_background_convo03_A2;
	public static readonly GARRETRALocaKey vo_background_convo03_B1;
	public static readonly GARRETRALocaKey vo_background_convo03_B2;
	public static readonly GARRETRALocaKey vo_background_convo04_A1;
	public static readonly GARRETRALocaKey vo_background_convo04_A2;
	public static readonly GARRETRALocaKey vo_background_convo04_B1;
	public static readonly GARRETRALocaKey vo_background_convo05_A1;
	public static readonly GARRETRALocaKey vo_background_convo05_A2;
	public static readonly GARRETRALocaKey vo_background_convo05_B1;
	public static readonly GARRETRALocaKey vo_background_convo05_B2;
	public static readonly GARRETRALocaKey vo_background_convo06_A1;
	public static readonly GARRETRALocaKey vo_background_convo06_A2;
	public static readonly GARRETRALocaKey vo_background_convo06_B1;
	public static readonly GARRETRALocaKey vo_background_convo06_B2;
	public static readonly GARRETRALocaKey vo_background_convo07_A1;
	public static readonly GARRETRALocaKey vo_background_convo07_A2;
	public static readonly GARRETRALocaKey vo_background_convo07_B1;
	public static readonly GARRETRALocaKey vo_background_convo08_A1;
	public static readonly GARRETRALocaKey vo_background_convo08_A2;
	public static readonly GARRETRALocaKey vo_background_convo08_B1;
	public static readonly GARRETRALocaKey vo_background_convo08_B2;
	public static readonly GARRETRALocaKey vo_background_convo09_A1;
	public static readonly GARRETRALocaKey vo_background_convo09_B1;
	public static readonly GARRETRALocaKey vo_background_convo10_A1;
	public static readonly GARRETRALocaKey vo_background_convo10_A2;
	public static readonly GARRETRALocaKey vo_background_convo10_B1;
	public static readonly GARRETRALocaKey vo_background_convo10_B2;
	public static readonly GARRETRALocaKey vo_background_convo11_B1;
	public static readonly GARRETRALocaKey vo_background_convo11_B2;
	public static readonly GARRETRALocaKey vo_background_convo12_A1;
	public static readonly GARRETRALocaKey vo_background_convo12_A2;
	public static readonly GARRETRALocaKey vo_background_convo12_B1;
	public static readonly GARRETRALocaKey vo_background_convo12_B2;
	public static readonly GARRETRALocaKey vo_background_convo13_A1;
	public static readonly GARRETRALocaKey vo_background_convo13_A2;
	public static readonly GARRETRALocaKey vo_background_convo13_B1;
	/// <summary>
	/// The 36 vo_background_solo fields are numbered 01 to 14, with two-digit inner counters. Run
	/// lengths range from one to five, with 07, 09 and 10 at five. solo sorts after convo because
	/// 's' &gt; 'c'.
	/// </summary>
	public static readonly GARRETRALocaKey vo_background_solo01_01;
	public static readonly GARRETRALocaKey vo_background_solo01_02;
	public static readonly GARRETRALocaKey vo_background_solo01_03;
	public static readonly GARRETRALocaKey vo_background_solo02_01;
	public static readonly GARRETRALocaKey vo_background_solo03_01;
	public static readonly GARRETRALocaKey vo_background_solo04_01;
	public static readonly GARRETRALocaKey vo_background_solo05_01;
	public static readonly GARRETRALocaKey vo_background_solo05_02;
	public static readonly GARRETRALocaKey vo_background_solo05_03;
	public static readonly GARRETRALocaKey vo_background_solo06_01;
	public static readonly GARRETRALocaKey vo_background_solo06_02;
	public static readonly GARRETRALocaKey vo_background_solo07_01;
	public static readonly GARRETRALocaKey vo_background_solo07_02;
	public static readonly GARRETRALocaKey vo_background_solo07_03;
	public static readonly GARRETRALocaKey vo_background_solo07_04;
	public static readonly GARRETRALocaKey vo_background_solo07_05;
	public static readonly GARRETRALocaKey vo_background_solo08_01;
	public static readonly GARRETRALocaKey vo_background_solo08_02;
	public static readonly GARRETRALocaKey vo_background_solo09_01;
	public static readonly GARRETRALocaKey vo_background_solo09_02;
	public static readonly GARRETRALocaKey vo_background_solo09_03;
	public static readonly GARRETRALocaKey vo_background_solo09_04;
	public static readonly GARRETRALocaKey vo_background_solo09_05;
	public static readonly GARRETRALocaKey vo_background_solo10_01;
	public static readonly GARRETRALocaKey vo_background_solo10_02;
	public static readonly GARRETRALocaKey vo_background_solo10_03;
	public static readonly GARRETRALocaKey vo_background_solo10_04;
	public static readonly GARRETRALocaKey vo_background_solo10_05;
	public static readonly GARRETRALocaKey vo_background_solo11_01;
	public static readonly GARRETRALocaKey vo_background_solo12_01;
	public static readonly GARRETRALocaKey vo_background_solo13_01;
	public static readonly GARRETRALocaKey vo_background_solo13_02;
	public static readonly GARRETRALocaKey vo_background_solo13_03;
	public static readonly GARRETRALocaKey vo_background_solo14_01;
	public static readonly GARRETRALocaKey vo_background_solo14_02;
	public static readonly GARRETRALocaKey vo_background_solo14_03;
	/// <summary>
	/// The 24 vo_mission_ fields cover missions 02 to 07, like the mission_ block. BriefEnd sorts
	/// before BriefStart by 'E' &lt; 'S', so in missions 02 and 07 the end fields are declared
	/// above the start fields. Counters here are single digits starting at 0.
	/// </summary>
	public static readonly GARRETRALocaKey vo_mission_02_BriefEnd0;
	public static readonly GARRETRALocaKey vo_mission_02_BriefEnd1;
	public static readonly GARRETRALocaKey vo_mission_02_BriefStart0;
	public static readonly GARRETRALocaKey vo_mission_02_BriefStart1;
	public static readonly GARRETRALocaKey vo_mission_02_BriefStart2;
	public static readonly GARRETRALocaKey vo_mission_02_BriefStart3;
	public static readonly GARRETRALocaKey vo_mission_02_BriefStart4;
	public static readonly GARRETRALocaKey vo_mission_03_BriefStart0;
	public static readonly GARRETRALocaKey vo_mission_03_BriefStart1;
	public static readonly GARRETRALocaKey vo_mission_03_BriefStart2;
	public static readonly GARRETRALocaKey vo_mission_04_BriefStart0;
	public static readonly GARRETRALocaKey vo_mission_04_BriefStart1;
	public static readonly GARRETRALocaKey vo_mission_04_BriefStart2;
	public static readonly GARRETRALocaKey vo_mission_05_BriefStart0;
	public static readonly GARRETRALocaKey vo_mission_05_BriefStart1;
	public static readonly GARRETRALocaKey vo_mission_05_BriefStart2;
	public static readonly GARRETRALocaKey vo_mission_06_BriefStart0;
	public static readonly GARRETRALocaKey vo_mission_06_BriefStart1;
	public static readonly GARRETRALocaKey vo_mission_06_BriefStart2;
	public static readonly GARRETRALocaKey vo_mission_07_BriefEnd0;
	public static readonly GARRETRALocaKey vo_mission_07_BriefEnd1;
	public static readonly GARRETRALocaKey vo_mission_07_BriefEnd2;
	public static readonly GARRETRALocaKey vo_mission_07_BriefStart0;
	public static readonly GARRETRALocaKey vo_mission_07_BriefStart1;
	/// <summary>
	/// vo_negativerep_01 to _10, and vo_positiverep_01 to _10 further down, are ten fields each,
	/// padded so _10 sorts last. The vo_pad and vo_pax fields sit between them because "vo_n" sorts
	/// first, then "pa" before "po", and "pad" before "pax".
	/// </summary>
	public static readonly GARRETRALocaKey vo_negativerep_01;
	public static readonly GARRETRALocaKey vo_negativerep_02;
	public static readonly GARRETRALocaKey vo_negativerep_03;
	public static readonly GARRETRALocaKey vo_negativerep_04;
	public static readonly GARRETRALocaKey vo_negativerep_05;
	public static readonly GARRETRALocaKey vo_negativerep_06;
	public static readonly GARRETRALocaKey vo_negativerep_07;
	public static readonly GARRETRALocaKey vo_negativerep_08;
	public static readonly GARRETRALocaKey vo_negativerep_09;
	public static readonly GARRETRALocaKey vo_negativerep_10;
	/// <summary>
	/// The six vo_pad_ fields end in _Calmed, one each for crazyPerson, crazyPerson2, crazyPerson3,
	/// impatientOne_A, impatientOne_B and rudePerson, and each of these six names also has a
	/// vo_pax_ _Final field below. crazyPerson2 and crazyPerson3 precede the bare crazyPerson
	/// because digits sort below '_'.
	/// </summary>
	public static readonly GARRETRALocaKey vo_pad_crazyPerson2_Calmed;
	public static readonly GARRETRALocaKey vo_pad_crazyPerson3_Calmed;
	public static readonly GARRETRALocaKey vo_pad_crazyPerson_Calmed;
	public static readonly GARRETRALocaKey vo_pad_impatientOne_A_Calmed;
	public static readonly GARRETRALocaKey vo_pad_impatientOne_B_Calmed;
	public static readonly GARRETRALocaKey vo_pad_rudePerson_Calmed;
	/// <summary>
	/// vo_pax_ holds 88 fields, mostly in runs with letter or number suffixes. blockingDoor runs A
	/// to G, seven fields, with single uppercase letters, so the order is plain alphabetical.
	/// </summary>
	public static readonly GARRETRALocaKey vo_pax_blockingDoorA;
	public static readonly GARRETRALocaKey vo_pax_blockingDoorB;
	public static readonly GARRETRALocaKey vo_pax_blockingDoorC;
	public static readonly GARRETRALocaKey vo_pax_blockingDoorD;
	public static readonly GARRETRALocaKey vo_pax_blockingDoorE;
	public static readonly GARRETRALocaKey vo_pax_blockingDoorF;
	public static readonly GARRETRALocaKey vo_pax_blockingDoorG;
	/// <summary>
	/// vo_pax_changeAC_ has lower01, lower02, raise01 and raise02, with two-digit counters and
	/// lower first by 'l' &lt; 'r'.
	/// </summary>
	public static readonly GARRETRALocaKey vo_pax_changeAC_lower01;
	public static readonly GARRETRALocaKey vo_pax_changeAC_lower02;
	public static readonly GARRETRALocaKey vo_pax_changeAC_raise01;
	public static readonly GARRETRALocaKey vo_pax_changeAC_raise02;
	/// <summary>
	/// For each person the _Final field sorts before the _Threat fields because 'F' &lt; 'T'.
	/// Threat counts are three each for crazyPerson2 and crazyPerson3, seven for crazyPerson, three
	/// for impatientOne_A, and four each for impatientOne_B and rudePerson.
	/// </summary>
	public static readonly GARRETRALocaKey vo_pax_crazyPerson2_Final;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson2_Threat01;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson2_Threat02;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson2_Threat03;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson3_Final;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson3_Threat01;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson3_Threat02;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson3_Threat03;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson_Final;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson_Threat01;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson_Threat02;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson_Threat03;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson_Threat04;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson_Threat05;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson_Threat06;
	public static readonly GARRETRALocaKey vo_pax_crazyPerson_Threat07;
	/// <summary>
	/// vo_pax_drivingWithOpenDoor_ runs A to E, five fields, and shares its subject with
	/// sidebar_DrivingWithOpenDoor under a different case pattern.
	/// </summary>
	public static readonly GARRETRALocaKey vo_pax_drivingWithOpenDoor_A;
	public static readonly GARRETRALocaKey vo_pax_drivingWithOpenDoor_B;
	public static readonly GARRETRALocaKey vo_pax_drivingWithOpenDoor_C;
	public static readonly GARRETRALocaKey vo_pax_drivingWithOpenDoor_D;
	public static readonly GARRETRALocaKey vo_pax_drivingWithOpenDoor_E;
	/// <summary>
	/// vo_pax_drunk_denied and vo_pax_drunk_request each run A to E; denied sorts first by 'd' &lt;
	/// 'r'.
	/// </summary>
	public static readonly GARRETRALocaKey vo_pax_drunk_deniedA;
	public static readonly GARRETRALocaKey vo_pax_drunk_deniedB;
	public static readonly GARRETRALocaKey vo_pax_drunk_deniedC;
	public static readonly GARRETRALocaKey vo_pax_drunk_deniedD;
	public static readonly GARRETRALocaKey vo_pax_drunk_deniedE;
	public static readonly GARRETRALocaKey vo_pax_drunk_requestA;
	public static readonly GARRETRALocaKey vo_pax_drunk_requestB;
	public static readonly GARRETRALocaKey vo_pax_drunk_requestC;
	public static readonly GARRETRALocaKey vo_pax_drunk_requestD;
	public static readonly GARRETRALocaKey vo_pax_drunk_requestE;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_A_Final;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_A_Threat01;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_A_Threat02;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_A_Threat03;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_B_Final;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_B_Threat01;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_B_Threat02;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_B_Threat03;
	public static readonly GARRETRALocaKey vo_pax_impatientOne_B_Threat04;
	/// <summary>
	/// vo_pax_rampRequest_in runs A to F and rampRequest_out runs A to E, with in first by 'i' &lt;
	/// 'o'.
	/// </summary>
	public static readonly GARRETRALocaKey vo_pax_rampRequest_inA;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_inB;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_inC;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_inD;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_inE;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_inF;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_outA;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_outB;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_outC;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_outD;
	public static readonly GARRETRALocaKey vo_pax_rampRequest_outE;
	public static readonly GARRETRALocaKey vo_pax_react_negA;
	public static readonly GARRETRALocaKey vo_pax_react_negB;
	public static readonly GARRETRALocaKey vo_pax_react_negC;
	public static readonly GARRETRALocaKey vo_pax_react_negD;
	public static readonly GARRETRALocaKey vo_pax_react_negE;
	public static readonly GARRETRALocaKey vo_pax_react_negF;
	public static readonly GARRETRALocaKey vo_pax_react_negG;
	public static readonly GARRETRALocaKey vo_pax_react_negH;
	public static readonly GARRETRALocaKey vo_pax_react_negI;
	public static readonly GARRETRALocaKey vo_pax_react_posA;
	public static readonly GARRETRALocaKey vo_pax_react_posB;
	public static readonly GARRETRALocaKey vo_pax_react_posC;
	public static readonly GARRETRALocaKey vo_pax_react_posD;
	public static readonly GARRETRALocaKey vo_pax_react_posE;
	public static readonly GARRETRALocaKey vo_pax_react_posF;
	public static readonly GARRETRALocaKey vo_pax_react_posG;
	public static readonly GARRETRALocaKey vo_pax_react_posH;
	public static readonly GARRETRALocaKey vo_pax_react_posI;
	public static readonly GARRETRALocaKey vo_pax_react_posJ;
	public static readonly GARRETRALocaKey vo_pax_react_posK;
	public static readonly GARRETRALocaKey vo_pax_react_posL;
	/// <summary>
	/// vo_pax_rudePerson_ follows the react_ fields because "re" sorts before "ru".
	/// </summary>
	public static readonly GARRETRALocaKey vo_pax_rudePerson_Final;
	public static readonly GARRETRALocaKey vo_pax_rudePerson_Threat01;
	public static readonly GARRETRALocaKey vo_pax_rudePerson_Threat02;
	public static readonly GARRETRALocaKey vo_pax_rudePerson_Threat03;
	public static readonly GARRETRALocaKey vo_pax_rudePerson_Threat04;
	/// <summary>
	/// vo_positiverep_ ends the rep fields; with the pad and pax fields between, it lies well apart
	/// from vo_negativerep_.
	/// </summary>
	public static readonly GARRETRALocaKey vo_positiverep_01;
	public static readonly GARRETRALocaKey vo_positiverep_02;
	public static readonly GARRETRALocaKey vo_positiverep_03;
	public static readonly GARRETRALocaKey vo_positiverep_04;
	public static readonly GARRETRALocaKey vo_positiverep_05;
	public static readonly GARRETRALocaKey vo_positiverep_06;
	public static readonly GARRETRALocaKey vo_positiverep_07;
	public static readonly GARRETRALocaKey vo_positiverep_08;
	public static readonly GARRETRALocaKey vo_positiverep_09;
	public static readonly GARRETRALocaKey vo_positiverep_10;
	/// <summary>
	/// vo_ticketBuy_ has 31 fields. For each of 1trip, day and week there are reg, sen and stu with
	/// _01 and _02, 18 in all, plus gen_few_01 to _02, gen_one_01 to _10 and gen_two_01. gen falls
	/// between day and week.
	/// </summary>
	public static readonly GARRETRALocaKey vo_ticketBuy_1trip_reg_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_1trip_reg_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_1trip_sen_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_1trip_sen_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_1trip_stu_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_1trip_stu_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_day_reg_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_day_reg_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_day_sen_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_day_sen_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_day_stu_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_day_stu_02;
	/// <summary>
	/// gen_few, gen_one and gen_two sort by 'f' &lt; 'o' &lt; 't'; gen_one runs to _10, and its
	/// padding keeps _10 after _09.
	/// </summary>
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_few_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_few_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_03;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_04;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_05;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_06;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_07;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_08;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_09;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_one_10;
	public static readonly GARRETRALocaKey vo_ticketBuy_gen_two_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_week_reg_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_week_reg_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_week_sen_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_week_sen_02;
	public static readonly GARRETRALocaKey vo_ticketBuy_week_stu_01;
	public static readonly GARRETRALocaKey vo_ticketBuy_week_stu_02;
	public static readonly GARRETRALocaKey vo_tutA_01;
	/// <summary>
	/// The ten vo_tutB_ fields are numbered 01, 02, 04 to 07, 08a, 08b, 09 and 10. 08a and 08b sort
	/// between 07 and 09 because '8' lies between '7' and '9', and the letter decides only between
	/// the two of them.
	/// </summary>
	public static readonly GARRETRALocaKey vo_tutB_01;
	public static readonly GARRETRALocaKey vo_tutB_02;
	public static readonly GARRETRALocaKey vo_tutB_04;
	public static readonly GARRETRALocaKey vo_tutB_05;
	public static readonly GARRETRALocaKey vo_tutB_06;
	public static readonly GARRETRALocaKey vo_tutB_07;
	public static readonly GARRETRALocaKey vo_tutB_08a;
	public static readonly GARRETRALocaKey vo_tutB_08b;
	public static readonly GARRETRALocaKey vo_tutB_09;
	public static readonly GARRETRALocaKey vo_tutB_10;
	public static readonly GARRETRALocaKey vo_tutC_01;
	public static readonly GARRETRALocaKey vo_tutC_02;
	/// <summary>
	/// vo_tutC_03a, 03b and 03c follow the same lettered pattern between 02 and 04, giving vo_tutC_
	/// eight fields.
	/// </summary>
	public static readonly GARRETRALocaKey vo_tutC_03a;
	public static readonly GARRETRALocaKey vo_tutC_03b;
	public static readonly GARRETRALocaKey vo_tutC_03c;
	public static readonly GARRETRALocaKey vo_tutC_04;
	public static readonly GARRETRALocaKey vo_tutC_05;
	public static readonly GARRETRALocaKey vo_tutC_06;
	public static readonly GARRETRALocaKey vo_tutE_01;
	public static readonly GARRETRALocaKey vo_tutE_02;
	public static readonly GARRETRALocaKey vo_tutE_03;
	public static readonly GARRETRALocaKey vo_tutF_01;
	public static readonly GARRETRALocaKey vo_tutF_02;
	public static readonly GARRETRALocaKey vo_tutF_03;
	public static readonly GARRETRALocaKey vo_tutF_04;
	public static readonly GARRETRALocaKey vo_tutF_05;
	public static readonly GARRETRALocaKey vo_tutF_06;
	public static readonly GARRETRALocaKey vo_tutH_01;
	public static readonly GARRETRALocaKey vo_tutH_02;
	public static readonly GARRETRALocaKey vo_tutI_01;
	public static readonly GARRETRALocaKey vo_tutI_02;
	/// <summary>
	/// vo_tutOPT_DE_ runs 01 to 06, _G_ runs 01 to 02 and _H_ runs 01 to 03; DE sorts before G by
	/// 'D' &lt; 'G'.
	/// </summary>
	public static readonly GARRETRALocaKey vo_tutOPT_DE_01;
	public static readonly GARRETRALocaKey vo_tutOPT_DE_02;
	public static readonly GARRETRALocaKey vo_tutOPT_DE_03;
	public static readonly GARRETRALocaKey vo_tutOPT_DE_04;
	public static readonly GARRETRALocaKey vo_tutOPT_DE_05;
	public static readonly GARRETRALocaKey vo_tutOPT_DE_06;
	public static readonly GARRETRALocaKey vo_tutOPT_G_01;
	public static readonly GARRETRALocaKey vo_tutOPT_G_02;
	public static readonly GARRETRALocaKey vo_tutOPT_H_01;
	public static readonly GARRETRALocaKey vo_tutOPT_H_02;
	public static readonly GARRETRALocaKey vo_tutOPT_H_03;
	/// <summary>
	/// The nine vo_tut_ fields are accident_01, accident_02, personHit, redLight_01, redLight_02
	/// and four warn_ fields.
	/// </summary>
	public static readonly GARRETRALocaKey vo_tut_accident_01;
	public static readonly GARRETRALocaKey vo_tut_accident_02;
	public static readonly GARRETRALocaKey vo_tut_personHit;
	public static readonly GARRETRALocaKey vo_tut_redLight_01;
	public static readonly GARRETRALocaKey vo_tut_redLight_02;
	/// <summary>
	/// vo_tut_warn_disableKneeling precedes enableKneeling by 'd' &lt; 'e', and
	/// openingDoorOutsideStop precedes openingDoorWhileDriving by 'O' &lt; 'W'.
	/// </summary>
	public static readonly GARRETRALocaKey vo_tut_warn_disableKneeling;
	public static readonly GARRETRALocaKey vo_tut_warn_enableKneeling;
	public static readonly GARRETRALocaKey vo_tut_warn_openingDoorOutsideStop;
	public static readonly GARRETRALocaKey vo_tut_warn_openingDoorWhileDriving;
	/// <summary>
	/// _allKeys holds strings, not GARRETRALocaKey objects. readonly fixes only the reference: the
	/// field is public and List&lt;string&gt; is mutable, so any code can Add, Remove or Clear
	/// entries after type initialization, and every reader sees the change. List&lt;T&gt; supports
	/// concurrent readers only while no thread writes. The declaration does not tie the list's
	/// contents or order to the fields above. If type initialization of BUSLocaKeys throws, later
	/// access to this or any other static member throws TypeInitializationException.
	/// </summary>
	public static readonly List<string> _allKeys;
	/// <summary>
	/// allKeysFactory is private, static and not readonly, so code anywhere in BUSLocaKeys can read
	/// it and reassign it at any time. It holds null until assigned, and invoking it directly while
	/// null throws NullReferenceException. Each call runs the delegate body, so whether two calls
	/// return the same List&lt;string&gt; depends on the delegate, and a returned list need not be
	/// the one in _allKeys. C# leaves the order of static field initializers unspecified between
	/// separate partial declarations of a class, and a static constructor body runs after all of
	/// them.
	/// </summary>
	private static Func<List<string>> allKeysFactory;
}
