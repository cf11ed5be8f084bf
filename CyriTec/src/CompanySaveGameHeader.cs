/*
 * Condenses a CompanySaveGame into plain fields: name, money and sharing state are copied, bus and
 * driver lists become counts, and the online ID and actor number are carried over as the room name
 * and actor number.
 */
using System.Collections.Generic;

public class CompanySaveGameHeader
{
	public string name;
	public List<ulong> banList = new List<ulong>();
	public long money;
	public int reputationLevel;
	public int bussesOwned;
	public int driversHired;
	public int districtsUnlocked;
	public bool isShared;
	public string photonRoomName;
	public int photonRoomActorNo;

	public CompanySaveGameHeader()
	{
	}

	public CompanySaveGameHeader(CompanySaveGame saveGame)
	{
		name = saveGame.companyData.name;
		money = saveGame.companyData.money;
		isShared = saveGame.companyData.isShared;
		reputationLevel = (int)saveGame.companyData.reputationLevel;
		bussesOwned = saveGame.companyData.ownedBusses.Count;
		driversHired = saveGame.companyData.hiredDrivers.Count;
		districtsUnlocked = saveGame.companyData.unlockedDistricts;
		photonRoomName = saveGame.companyOnlineID;
		photonRoomActorNo = saveGame.companyOnlineActorNr;
		// Projects each ban entry to its steamID into a new list, replacing the empty default.
		banList = new List<ulong>(saveGame.companyData.banList.ConvertAll((Company.CompanyData.SteamPlayerInfo x) => { return x.steamID; }));
	}
}
