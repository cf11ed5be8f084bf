using System;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Company management from the start (issue 11): the tutorial choice, then the tablet's management pages.
[Collection("Host")]
public class ManagementJobTests
{
	static Company company { get { return Object.FindObjectOfType<Company>(); } }
	static Company.CompanyData data { get { return company.getCompanyData(); } }
	static TabletMenuStateMachine tablet { get { return TabletMenuStateMachine.inst; } }

	/// <summary>A new company whose player answers No to the tutorial, in management; the test's body, then the folder is deleted.</summary>
	static void inManagement(string name, Action body, bool realisticBankruptcy = false)
	{
		string folder = Play.newData();
		try
		{
			if (realisticBankruptcy) newRealisticCompany(folder, name);
			else Play.start(folder, name);
			Play.answer("dlg_tutorial", "buttonNo");
			Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
			body();
			Assert.Equal("", Play.errors());
		}
		finally
		{
			// Play.start's fresh statics can reset GARRETRALocaKey's key getter after BUSLocaKeys set it: set it again for later tests.
			typeof(BUSLocaKeys).TypeInitializer.Invoke(null, null);
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	/// <summary>A new company entered on the main menu's card with realistic bankruptcy ticked.</summary>
	static void newRealisticCompany(string folder, string name)
	{
		Play.start(folder);
		NewCompanyEntry card = Object.FindObjectOfType<NewCompanyEntry>();
		Play.click(Scenes.field<UIButton>(card, "cardButton"));
		tap(Scenes.field<Toggle>(card, "realismToggle"));
		Scenes.field<UIInputField>(card, "nameInput").Element.text = name;
		Play.click(Scenes.field<UIButton>(card, "okButton"));
		Play.until(() => company != null && data != null && !company.isCurrentlyLoading() && Play.state<GameMainState>() != null, "company " + name + " loaded");
	}

	/// <summary>A left click on the object (a toggle, a button), as the event system delivers it, then one frame.</summary>
	static void tap(UnityEngine.Component c)
	{
		foreach (IPointerClickHandler handler in c.GetComponents<IPointerClickHandler>())
			handler.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
		UnityEngine.Host.step();
	}

	/// <summary>Types the text into the open input dialogue and confirms it.</summary>
	static void typeAndConfirm(string text)
	{
		GeneralInputDialogue dialogue = Object.FindObjectOfType<GeneralInputDialogue>();
		Assert.NotNull(dialogue);
		Scenes.field<InputField>(dialogue, "inputField").text = text;
		Play.click(Scenes.field<UIButton>(dialogue, "buttonOkYes"));
		Play.wait(1);
	}

	static T card<T>(Func<T, bool> which) where T : UnityEngine.Component
	{
		return Object.FindObjectsOfType<T>().First(which);
	}

	/// <summary>The company as the next start loads it from its save.</summary>
	static Company.CompanyData restart(string name)
	{
		// The last run's objects go first, as at the end of a process, before the new one's statics are fresh.
		UnityEngine.Host.reset();
		Play.start(Play.data, name);
		return data;
	}

	[Fact]
	public void tutorialNoEntersManagementAndIsSaved()
	{
		inManagement("Mgmt Busses", () =>
		{
			Assert.True(data.tutorialDone);
			Assert.True(Registry.inManagementMode);
			Assert.True(tablet.uiContainer.activeSelf);
			foreach (StateButton button in new[] { tablet.companyButton, tablet.routeButton, tablet.driverButton, tablet.busButton, tablet.statisticsButton, tablet.onlineButton })
				Assert.True(button.Element.interactable, button.name);
			Assert.False(tablet.mapButton.Element.interactable);
			Assert.Equal(MusicManager.MusicState.CompanyManagement, Example.Scenes.field<MusicManager.MusicState>(Object.FindObjectOfType<MusicManager>(), "_scheduledChange"));
			// The next start goes straight to management: no tutorial dialogue.
			Assert.True(restart("Mgmt Busses").tutorialDone);
			Play.until(() => Play.state<CompanyManagementController>() != null, "management on the second start");
			Assert.Null(Play.dialogue("dlg_tutorial"));
		});
	}

	[Fact]
	public void driversAreHiredRenamedAndFired()
	{
		inManagement("Driver Busses", () =>
		{
			Play.click(tablet.driverButton);
			int applicants = data.availableDrivers.Count;
			int kept = data.availableDrivers[0], fired = data.availableDrivers[1];
			Func<int, DriverUIEntry> driverCard = id => card<DriverUIEntry>(e => Scenes.field<DriverEntriesController.DriverEntry>(e, "_entry").ID == id);
			Play.click(Scenes.field<UIButton>(driverCard(kept), "hireButton"));
			Play.until(() => data.hiredDrivers.Contains(kept), "hired");
			// An empty name is refused; a new one is taken.
			string name = data.driverPool.Find(d => d.ID == kept).name;
			Play.click(Scenes.field<UIButton>(driverCard(kept), "editDriverNameButton"));
			typeAndConfirm("");
			Assert.Equal(name, data.driverPool.Find(d => d.ID == kept).name);
			Play.click(Scenes.field<UIButton>(driverCard(kept), "editDriverNameButton"));
			typeAndConfirm("Rosa Renamed");
			Play.until(() => data.driverPool.Find(d => d.ID == kept).name == "Rosa Renamed", "renamed");
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuDriverState>(), "driverApplicationButton"));
			Play.click(Scenes.field<UIButton>(driverCard(fired), "hireButton"));
			Play.until(() => data.hiredDrivers.Contains(fired), "second hired");
			Play.click(Scenes.field<UIButton>(driverCard(fired), "fireButton"));
			Play.answer("dlg_fireDriver_title", "buttonOkYes");
			Play.until(() => !data.driverPool.Exists(d => d.ID == fired), "fired");
			Assert.Equal(applicants - 1, data.availableDrivers.Count);
			Company.CompanyData saved = restart("Driver Busses");
			Assert.Equal(new[] { kept }, saved.hiredDrivers);
			Assert.Equal("Rosa Renamed", saved.driverPool.Find(d => d.ID == kept).name);
			Assert.Equal(applicants - 1, saved.availableDrivers.Count);
		});
	}

	[Fact]
	public void bussesAreBoughtRenamedAndSoldWithinTheDebtLimit()
	{
		inManagement("Bus Busses", () =>
		{
			Play.click(tablet.busButton);
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuBusState>(), "busShopButton"));
			// The shop lists the unlocked models only: neither the one of a later level nor the DLC bus Steam says is not owned.
			Func<string, BusUIEntry> shopCard = model => card<BusUIEntry>(e => Scenes.field<BusEntriesController.BusEntry>(e, "_entry").busModel == model);
			Assert.Equal(new[] { "GARRETRADefaultBus_0", "GARRETRADefaultBus_1" }, Object.FindObjectsOfType<BusUIEntry>().Select(e => Scenes.field<BusEntriesController.BusEntry>(e, "_entry").busModel).OrderBy(m => m));
			Play.click(Scenes.field<UIButton>(shopCard("GARRETRADefaultBus_1"), "buyButton"));
			Play.until(() => data.ownedBusses.Count == 2, "bought");
			Assert.Equal(250000 - 180000, data.money);
			// A second one would take the company past the debt limit: refused.
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuBusState>(), "busShopButton"));
			Play.click(Scenes.field<UIButton>(shopCard("GARRETRADefaultBus_1"), "buyButton"));
			Play.wait(1);
			Assert.Equal(2, data.ownedBusses.Count);
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuBusState>(), "myBussesButton"));
			int bought = data.ownedBusses[1].ID;
			Func<int, BusUIEntry> ownedCard = id => card<BusUIEntry>(e => Scenes.field<BusEntriesController.BusEntry>(e, "_entry").ID == id);
			Play.click(Scenes.field<UIButton>(ownedCard(bought), "editBusNameButton"));
			typeAndConfirm("Night Liner");
			Play.until(() => data.ownedBusses[1].name == "Night Liner", "renamed");
			int sellValue = company.getBusSellValue(data.ownedBusses[0].ID);
			Play.click(Scenes.field<UIButton>(ownedCard(data.ownedBusses[0].ID), "sellButton"));
			Play.answer("dlg_sellBus_title", "buttonOkYes");
			Play.until(() => data.ownedBusses.Count == 1, "sold");
			Assert.Equal(70000 + sellValue, data.money);
			Company.CompanyData saved = restart("Bus Busses");
			Assert.Equal(70000 + sellValue, saved.money);
			Assert.Equal("Night Liner", saved.ownedBusses.Single().name);
		}, realisticBankruptcy: true);
	}
}
