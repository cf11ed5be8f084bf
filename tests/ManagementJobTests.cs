/*
 * Drives the game's company management through its own UI, one new company per test. inManagement
 * makes a data folder, starts a company, answers No to the tutorial and waits for the tablet. It
 * then runs the test body, fails on any logged error the test did not expect, and deletes the
 * folder whatever happens. The bodies press the tablet's page buttons and reach each page's
 * private widgets through Scenes.field. Many end with restart, which starts the game again from
 * the save so its data can be checked. The last test calls the Company rules directly instead of
 * going through the pages.
 */
using System;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Company management from the start: the tutorial choice, then the tablet's management pages.
[Collection("Host")]
public class ManagementJobTests
{
	/// <summary>
	/// Looked up again on every read, so after a restart these properties return the newly loaded
	/// company rather than the one from before.
	/// </summary>
	static Company company { get { return Object.FindObjectOfType<Company>(); } }
	static Company.CompanyData data { get { return company.getCompanyData(); } }
	static TabletMenuStateMachine tablet { get { return TabletMenuStateMachine.inst; } }

	/// <summary>A new company whose player answers No to the tutorial, in management; the test's body, then the folder is deleted.</summary>
	static void inManagement(string name, Action body, bool realisticBankruptcy = false, string expectedError = "no error expected")
	{
		// Everything the test writes lives under this folder, which the finally block removes even
		// when an assertion throws.
		string folder = Play.newData();
		try
		{
			// The realistic-bankruptcy option sits on the main menu's card, so that path creates
			// the company through the menu instead of Play.start with a name.
			if (realisticBankruptcy) newRealisticCompany(folder, name);
			else Play.start(folder, name);
			Play.answer("dlg_tutorial", "buttonNo");
			// Both conditions are needed: the management controller can exist before the tablet
			// has entered a page, and the bodies click tablet buttons right away.
			Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
			body();
			// Splits the error log into lines, drops empty lines and those containing
			// expectedError, and requires nothing else. The default "no error expected" only drops
			// a line that contains that phrase, so every real error fails the test.
			Assert.Equal("", string.Join("\n", Play.errors().Split('\n').Where(l => l != "" && !l.Contains(expectedError))));
		}
		finally
		{
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	/// <summary>A new company entered on the main menu's card with realistic bankruptcy ticked.</summary>
	static void newRealisticCompany(string folder, string name)
	{
		// Starting without a name stops on the main menu, where the new-company card can be filled
		// in.
		Play.start(folder);
		NewCompanyEntry card = Object.FindObjectOfType<NewCompanyEntry>();
		Play.click(Scenes.field<UIButton>(card, "cardButton"));
		// Tapped instead of clicked because the toggle reacts to pointer-click handlers.
		tap(Scenes.field<Toggle>(card, "realismToggle"));
		Scenes.field<UIInputField>(card, "nameInput").Element.text = name;
		Play.click(Scenes.field<UIButton>(card, "okButton"));
		// Waits until the company exists, has finished loading and the game's main state is
		// running, so the caller's answer to the tutorial dialogue finds it.
		Play.until(() => company != null && data != null && !company.isCurrentlyLoading() && Play.state<GameMainState>() != null, "company " + name + " loaded");
	}

	/// <summary>A left click on the object (a toggle, a button), as the event system delivers it, then one frame.</summary>
	static void tap(UnityEngine.Component c)
	{
		// Calls every pointer-click handler on the object directly with a left-button event, so no
		// raycast or screen position is involved.
		foreach (IPointerClickHandler handler in c.GetComponents<IPointerClickHandler>())
			handler.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
		// The one frame lets the handlers' effects show before the caller asserts.
		UnityEngine.Host.step();
	}

	/// <summary>Types the text into the open input dialogue and confirms it.</summary>
	static void typeAndConfirm(string text)
	{
		GeneralInputDialogue dialogue = Object.FindObjectOfType<GeneralInputDialogue>();
		Assert.NotNull(dialogue);
		// Writes straight into the dialogue's input field, bypassing key input, before the OK
		// button reads it.
		Scenes.field<InputField>(dialogue, "inputField").text = text;
		Play.click(Scenes.field<UIButton>(dialogue, "buttonOkYes"));
		// The one-second wait gives the confirmed text time to reach the company data. Callers
		// that expect a change still poll with Play.until.
		Play.wait(1);
	}

	/// <summary>
	/// Returns the first live component of type T that matches. LINQ's First throws if none match,
	/// so a missing card fails the test at once.
	/// </summary>
	static T card<T>(Func<T, bool> which) where T : UnityEngine.Component
	{
		return Object.FindObjectsOfType<T>().First(which);
	}

	/// <summary>The company as the next start loads it from its save.</summary>
	static Company.CompanyData restart(string name)
	{
		// Starts the game again on the current data folder with the same company name, so the
		// returned data is whatever the save held.
		Play.start(Play.data, name);
		return data;
	}

	/// <summary>
	/// The first test checks what answering No to the tutorial sets up, and that a second start
	/// skips the tutorial and goes straight to management.
	/// </summary>
	[Fact]
	public void tutorialNoEntersManagementAndIsSaved()
	{
		inManagement("Mgmt Busses", () =>
		{
			Assert.True(data.tutorialDone);
			Assert.True(Registry.inManagementMode);
			Assert.True(tablet.uiContainer.activeSelf);
			// Every page button except the map must be usable in management. The button's name is
			// the failure message, so the failing button is named in the report.
			foreach (StateButton button in new[] { tablet.companyButton, tablet.routeButton, tablet.driverButton, tablet.busButton, tablet.statisticsButton, tablet.onlineButton })
				Assert.True(button.Element.interactable, button.name);
			Assert.False(tablet.mapButton.Element.interactable);
			// Reads the music manager's private scheduled change: the next track switch must be to
			// the management music.
			Assert.Equal(MusicManager.MusicState.CompanyManagement, Example.Scenes.field<MusicManager.MusicState>(Object.FindObjectOfType<MusicManager>(), "_scheduledChange"));
			// The next start goes straight to management: no tutorial dialogue.
			Assert.True(restart("Mgmt Busses").tutorialDone);
			// restart only returns the data, so the test waits here for the management controller
			// before checking that the tutorial dialogue is absent.
			Play.until(() => Play.state<CompanyManagementController>() != null, "management on the second start");
			Assert.Null(Play.dialogue("dlg_tutorial"));
		});
	}

	/// <summary>
	/// Hires two applicants. The first is renamed and kept, the second is fired, and the result is
	/// checked after a restart.
	/// </summary>
	[Fact]
	public void driversAreHiredRenamedAndFired()
	{
		inManagement("Driver Busses", () =>
		{
			Play.click(tablet.driverButton);
			int applicants = data.availableDrivers.Count;
			// The first applicant is kept and the second is fired. A hired driver's id stays the
			// same, so later lookups find the same card.
			int kept = data.availableDrivers[0], fired = data.availableDrivers[1];
			// Finds a driver's card through its private entry's ID. The card is looked up again
			// each time, because pages rebuild their cards after a change.
			Func<int, DriverUIEntry> driverCard = id => card<DriverUIEntry>(e => Scenes.field<DriverEntriesController.DriverEntry>(e, "_entry").ID == id);
			Play.click(Scenes.field<UIButton>(driverCard(kept), "hireButton"));
			Play.until(() => data.hiredDrivers.Contains(kept), "hired");
			// An empty name is refused; a new one is taken.
			string name = data.driverPool.Find(d => d.ID == kept).name;
			Play.click(Scenes.field<UIButton>(driverCard(kept), "editDriverNameButton"));
			typeAndConfirm("");
			// The empty name was refused, so the name read before the edit must be unchanged.
			Assert.Equal(name, data.driverPool.Find(d => d.ID == kept).name);
			Play.click(Scenes.field<UIButton>(driverCard(kept), "editDriverNameButton"));
			typeAndConfirm("Rosa Renamed");
			Play.until(() => data.driverPool.Find(d => d.ID == kept).name == "Rosa Renamed", "renamed");
			// Switches back to the applications list before the next hire, as the assignment test
			// also does before each hire.
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuDriverState>(), "driverApplicationButton"));
			Play.click(Scenes.field<UIButton>(driverCard(fired), "hireButton"));
			Play.until(() => data.hiredDrivers.Contains(fired), "second hired");
			Play.click(Scenes.field<UIButton>(driverCard(fired), "fireButton"));
			Play.answer("dlg_fireDriver_title", "buttonOkYes");
			// A fired driver leaves the driver pool entirely, not just the hired list.
			Play.until(() => !data.driverPool.Exists(d => d.ID == fired), "fired");
			// After two hires and one firing, the applicant list is expected to be one shorter
			// than at the start.
			Assert.Equal(applicants - 1, data.availableDrivers.Count);
			Company.CompanyData saved = restart("Driver Busses");
			Assert.Equal(new[] { kept }, saved.hiredDrivers);
			Assert.Equal("Rosa Renamed", saved.driverPool.Find(d => d.ID == kept).name);
			Assert.Equal(applicants - 1, saved.availableDrivers.Count);
		});
	}

	/// <summary>
	/// Runs with realistic bankruptcy. A bus costing 180000 leaves 70000 of the starting 250000,
	/// and buying a second one would go past the debt limit.
	/// </summary>
	[Fact]
	public void bussesAreBoughtRenamedAndSoldWithinTheDebtLimit()
	{
		inManagement("Bus Busses", () =>
		{
			Play.click(tablet.busButton);
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuBusState>(), "busShopButton"));
			// The shop lists the unlocked models only: neither the one of a later level nor the DLC bus Steam says is not owned.
			Func<string, BusUIEntry> shopCard = model => card<BusUIEntry>(e => Scenes.field<BusEntriesController.BusEntry>(e, "_entry").busModel == model);
			// Sorted so the comparison does not depend on the order in which Unity returns the
			// cards.
			Assert.Equal(new[] { "GARRETRADefaultBus_0", "GARRETRADefaultBus_1" }, Object.FindObjectsOfType<BusUIEntry>().Select(e => Scenes.field<BusEntriesController.BusEntry>(e, "_entry").busModel).OrderBy(m => m));
			Play.click(Scenes.field<UIButton>(shopCard("GARRETRADefaultBus_1"), "buyButton"));
			Play.until(() => data.ownedBusses.Count == 2, "bought");
			// 250000 - 180000 = 70000, the balance every later money check in this test builds on.
			Assert.Equal(250000 - 180000, data.money);
			// A second one would take the company past the debt limit: refused.
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuBusState>(), "busShopButton"));
			Play.click(Scenes.field<UIButton>(shopCard("GARRETRADefaultBus_1"), "buyButton"));
			// There is nothing to poll for when a purchase is refused, so a fixed wait stands in
			// before the count is checked.
			Play.wait(1);
			Assert.Equal(2, data.ownedBusses.Count);
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuBusState>(), "myBussesButton"));
			// Index 1 is the bus just bought; index 0 is the company's first bus, which is sold
			// below.
			int bought = data.ownedBusses[1].ID;
			Func<int, BusUIEntry> ownedCard = id => card<BusUIEntry>(e => Scenes.field<BusEntriesController.BusEntry>(e, "_entry").ID == id);
			Play.click(Scenes.field<UIButton>(ownedCard(bought), "editBusNameButton"));
			typeAndConfirm("Night Liner");
			Play.until(() => data.ownedBusses[1].name == "Night Liner", "renamed");
			// The value is read before the sale, because afterwards the bus no longer exists to be
			// priced.
			int sellValue = company.getBusSellValue(data.ownedBusses[0].ID);
			Play.click(Scenes.field<UIButton>(ownedCard(data.ownedBusses[0].ID), "sellButton"));
			Play.answer("dlg_sellBus_title", "buttonOkYes");
			Play.until(() => data.ownedBusses.Count == 1, "sold");
			// The sale adds exactly the quoted value: 70000 plus sellValue.
			Assert.Equal(70000 + sellValue, data.money);
			Company.CompanyData saved = restart("Bus Busses");
			Assert.Equal(70000 + sellValue, saved.money);
			Assert.Equal("Night Liner", saved.ownedBusses.Single().name);
		}, realisticBankruptcy: true);
	}

	/// <summary>
	/// Buys a second bus of the starting model and customizes the first one. The checks count down
	/// from 100000, the balance the assertions expect after that purchase, until the look is
	/// applied to both buses.
	/// </summary>
	[Fact]
	public void aBusIsPaintedDecoratedAndAdvertisedAndItsLookAppliedToTheOthers()
	{
		inManagement("Paint Busses", () =>
		{
			// A second bus of the model, then the first one's customization page: its lock taken.
			Play.click(tablet.busButton);
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuBusState>(), "busShopButton"));
			Play.click(Scenes.field<UIButton>(card<BusUIEntry>(e => Scenes.field<BusEntriesController.BusEntry>(e, "_entry").busModel == "GARRETRADefaultBus_0"), "buyButton"));
			Play.until(() => data.ownedBusses.Count == 2, "bought");
			tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuBusState>(), "myBussesButton"));
			Company.CompanyData.BusInfo bus = data.ownedBusses[0], other = data.ownedBusses[1];
			Play.click(Scenes.field<UIButton>(card<BusUIEntry>(e => Scenes.field<BusEntriesController.BusEntry>(e, "_entry").ID == bus.ID), "customizeButton"));
			Play.until(() => tablet.getCurrentState() is TabletMenuBusCustomizationState, "the customization page");
			// While its page is open the bus is locked (lockedBy is not zero), and leaving the
			// page must release the lock.
			Assert.NotEqual(0UL, bus.lockedBy);
			TabletMenuBusCustomizationState page = (TabletMenuBusCustomizationState)tablet.getCurrentState();
			// Finds an item by id inside the container named by the page field grid. The same id
			// can appear in more than one container, so the parent check picks the right one.
			Func<string, string, CustomizationUIItem> item = (grid, id) => card<CustomizationUIItem>(i => i.id == id && i.transform.parent == Scenes.field<CustomizationUIContainer>(page, grid).transform);
			// The half-second wait lets the confirmed change and its cost reach the company data
			// before the next assertion.
			Action confirm = () => { Play.click(Scenes.field<UIButton>(page, "btnConfirm")); Play.wait(0.5f); };
			// Paint: the fourth colour is locked at level 1; a chosen colour cancelled keeps the old one and costs nothing.
			Play.click(item("colorsContainer", "GARRETRADefaultColor_1"));
			// Clicking the locked fourth colour must leave the second colour chosen, so the
			// confirm charges for that one only.
			Play.click(item("colorsContainer", "GARRETRADefaultColor_3"));
			confirm();
			UnityEngine.Color blue = Config.data.getBusColors()["GARRETRADefaultColor_1"];
			Assert.Equal(blue, bus.customization.mainColor);
			// One paint job costs 2500: 100000 - 2500 = 97500.
			Assert.Equal(100000 - 2500, data.money);
			Play.click(item("colorsContainer", "GARRETRADefaultColor_2"));
			Play.click(Scenes.field<UIButton>(page, "btnCancel"));
			confirm();
			// Cancel drops the pending colour, so the confirm after it changes neither the colour
			// nor the money.
			Assert.Equal(blue, bus.customization.mainColor);
			Assert.Equal(100000 - 2500, data.money);
			// A decal and an ad, each in its first slot, placed with a click on the bus in the garage's picture.
			UnityEngine.RectTransform image = Scenes.field<UnityEngine.UI.RawImage>(page, "busImage").rectTransform;
			foreach (string[] tab in new[] { new[] { "btnDecals", "GARRETRADefaultDecal__00" }, new[] { "btnAds", "GARRETRADefaultAd_01" } })
			{
				tap(Scenes.field<UIToggle>(page, tab[0]));
				Play.click(item("slotsContainer", "0"));
				Play.click(item("decalsContainer", tab[1]));
				// Points the host's mouse at the centre of the bus picture, and the held button
				// places the chosen decal or ad there.
				UnityEngine.Host.mousePosition = image.TransformPoint(image.rect.center);
				Play.hold(UnityEngine.KeyCode.Mouse0);
				confirm();
			}
			Assert.Equal("GARRETRADefaultDecal__00", bus.customization.decalSlots[0].textureID);
			Assert.Equal("GARRETRADefaultAd_01", bus.customization.adSlots[0].textureID);
			// One decal at 1000 and one ad at 2000: 97500 - 3000 = 94500.
			Assert.Equal(100000 - 2500 - 1000 - 2000, data.money);
			// The look applied to the other bus of the model, at its cost.
			Play.click(Scenes.field<UIButton>(page, "btnApplyToAll"));
			Play.answer("dlg_applyCustomizationToOthers_title", "buttonOkYes");
			Play.until(() => other.customization.mainColor == blue, "applied to all");
			// The other bus pays the same 5500 (2500 + 1000 + 2000), so the balance is 100000 -
			// 11000 = 89000.
			Assert.Equal(100000 - 2 * (2500 + 1000 + 2000), data.money);
			Play.click(Scenes.field<UIButton>(page, "btnExit"));
			// Leaving the page must set lockedBy back to 0.
			Play.until(() => bus.lockedBy == 0, "the lock released");
			Company.CompanyData saved = restart("Paint Busses");
			foreach (Company.CompanyData.BusInfo b in saved.ownedBusses)
			{
				Assert.Equal(blue, b.customization.mainColor);
				Assert.True(b.customization.hasDecals() && b.customization.hasAds());
			}
			Assert.Equal(100000 - 2 * (2500 + 1000 + 2000), saved.money);
		});
	}

	static BusstopButton stop(int id)
	{
		// FirstOrDefault rather than First, so callers can wait on null until the map's stop
		// buttons exist.
		return Object.FindObjectsOfType<BusstopButton>().FirstOrDefault(b => b.getBusstopID().getID() == id);
	}

	static RouteListElement routeRow(int id) { return card<RouteListElement>(r => r.getRouteID() == id); }

	/// <summary>
	/// Saving asks whether to drive the route now, and No keeps the test on the route page.
	/// </summary>
	static void saveRoute(TabletMenuRouteState page)
	{
		Play.click(page.saveRouteButton);
		Play.answer("dlg_driveSavedRoute_title", "buttonNo");
	}

	/// <summary>
	/// Builds a route from map stops, shows that too few stops and leaving mid-edit are refused,
	/// edits and reorders it, then deletes it. The refusal's logged error is passed as expected so
	/// the error check at the end ignores it.
	/// </summary>
	[Fact]
	public void routesAreCreatedEditedAndDeleted()
	{
		inManagement("Route Busses", () =>
		{
			Play.click(tablet.routeButton);
			TabletMenuRouteState page = Object.FindObjectOfType<TabletMenuRouteState>();
			Play.until(() => stop(4) != null, "the stops on the map");
			Play.click(page.createRouteButton);
			Play.until(() => page.inEditMode(), "editing the new route");
			// The new route's id is taken while it is selected, because every later lookup goes by
			// id.
			int id = page.getSelectedRouteID();
			Play.click(stop(3));
			Play.click(stop(4));
			// Two stops are too few: refused with the game's dialogue, still editing.
			Play.click(page.saveRouteButton);
			Play.answer("dlg_routeNotValid_title", "buttonOkYes");
			Assert.True(page.inEditMode());
			// The refusal must also be logged; inManagement's expectedError lets this one line
			// through the final error check.
			Assert.Contains("Error: Too many or too few busstops on the route. Min 3, Max 20.", Play.log);
			// Leaving the page while editing is vetoed; the player stays (Cancel).
			Play.click(tablet.busButton);
			Play.answer("dlg_saveRoute_title", "buttonCancel");
			// Cancel must keep the same route page current, with the route still in edit mode.
			Assert.Same(page, tablet.getCurrentState());
			Play.click(stop(0));
			saveRoute(page);
			Company.CompanyData.RouteInfo route = company.getBusRoute(id);
			// Stops keep the order they were clicked in: 3, 4, then 0.
			Assert.Equal(new[] { 3, 4, 0 }, route.route);
			// The stored length must equal the static calculation for the same stops.
			Assert.Equal(BusRouteRuntime.calcRouteLength(route.route), route.length);
			Assert.True(route.length > 300 && route.duration > 0, route.length + " m, " + route.duration + " s");
			// Edit: stop 4 out, stop 1 in, then stop 1 dragged up one place.
			Play.click(Scenes.field<UIButton>(routeRow(id), "editButton"));
			Play.until(() => page.inEditMode(), "editing");
			Play.click(stop(4));
			Play.click(stop(1));
			// Takes the list's last row by sibling index, because FindObjectsOfType returns no
			// fixed order. After removing 4 and adding 1 the list is 3, 0, 1, so the last row is
			// stop 1.
			BusstopListElement last = Object.FindObjectsOfType<BusstopListElement>().OrderBy(e => e.transform.GetSiblingIndex()).Last();
			// A drag far above the row followed by its end moves stop 1 up one place, giving 3, 1,
			// 0.
			last.OnDrag(new PointerEventData(EventSystem.current) { position = last.transform.position + new UnityEngine.Vector3(0, 1000, 0) });
			last.OnEndDrag(new PointerEventData(EventSystem.current));
			saveRoute(page);
			Assert.Equal(new[] { 3, 1, 0 }, company.getBusRoute(id).route);
			Company.CompanyData.RouteInfo saved = restart("Route Busses").busRoutes.Find(r => r.ID == id);
			Assert.Equal(new[] { 3, 1, 0 }, saved.route);
			Assert.Equal(BusRouteRuntime.calcRouteLength(saved.route), saved.length);
			// The restart stops short of the tablet, so management is waited for again before the
			// route page is used.
			Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
			Play.click(tablet.routeButton);
			Play.click(Scenes.field<UIButton>(routeRow(id), "deleteButton"));
			Play.answer("dlg_deleteRoute_title", "buttonOkYes");
			Play.until(() => company.getBusRoute(id) == null, "deleted");
		}, expectedError: "Too many or too few busstops on the route. Min 3, Max 20.");
	}

	/// <summary>
	/// Hires two drivers and assigns one to the company's first route. The route allows one driver,
	/// so a second assignment is blocked. The assignment survives a restart and is then removed.
	/// </summary>
	[Fact]
	public void driversAreAssignedToARouteUpToItsMaximum()
	{
		inManagement("Assign Busses", () =>
		{
			Play.click(tablet.driverButton);
			// ToList takes a copy, because hiring changes availableDrivers, and changing a List
			// while Take enumerates it would throw.
			foreach (int id in data.availableDrivers.Take(2).ToList())
			{
				tap(Scenes.field<UIToggle>(Object.FindObjectOfType<TabletMenuDriverState>(), "driverApplicationButton"));
				Play.click(Scenes.field<UIButton>(card<DriverUIEntry>(e => Scenes.field<DriverEntriesController.DriverEntry>(e, "_entry").ID == id), "hireButton"));
				Play.until(() => data.hiredDrivers.Contains(id), "hired");
			}
			Play.click(tablet.routeButton);
			TabletMenuRouteState page = Object.FindObjectOfType<TabletMenuRouteState>();
			// The tests use data.busRoutes[0] without creating it, so a new company is expected to
			// start with at least one route.
			Company.CompanyData.RouteInfo route = data.busRoutes[0];
			Assert.Equal(1, company.getMaxDriverCountForRoute(route));
			Play.click(routeRow(route.ID));
			Play.click(page.addDriverButton);
			Play.click(card<RouteDriverListElement>(e => e.getDriverID() == data.hiredDrivers[0]));
			Play.until(() => route.assignedDrivers.Count == 1, "assigned");
			// The route takes one driver only: the add button goes off and a second assignment is refused.
			Play.wait(0.2f);
			Assert.False(page.addDriverButton.Element.interactable);
			Play.click(page.addDriverButton);
			// Clicking the greyed-out button must open no driver selection dialogue.
			Assert.Null(Object.FindObjectOfType<DriverSelectionDialogue>());
			Assert.Equal(new[] { data.hiredDrivers[0] }, route.assignedDrivers);
			Assert.Equal(new[] { data.hiredDrivers[0] }, restart("Assign Busses").busRoutes[0].assignedDrivers);
			Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
			Play.click(tablet.routeButton);
			Play.click(routeRow(data.busRoutes[0].ID));
			// Only the element under the route page's driver list is taken, so a driver row
			// anywhere else cannot match.
			Play.click(Scenes.field<UIButton>(card<RouteDriverListElement>(e => e.transform.parent == Object.FindObjectOfType<TabletMenuRouteState>().driverListContainer), "_removeButton"));
			Play.until(() => data.busRoutes[0].assignedDrivers.Count == 0, "unassigned");
		});
	}

	/// <summary>
	/// Reads the text of a Text widget held in a private field of owner.
	/// </summary>
	static string text(object owner, string field) { return Scenes.field<Text>(owner, field).text; }

	[Fact]
	public void companyPageShowsMoneyLevelAndTheLevelsUnlocks()
	{
		inManagement("Money Busses", () =>
		{
			Play.click(tablet.companyButton);
			TickCompOverviewEntriesController overview = Object.FindObjectOfType<TickCompOverviewEntriesController>();
			// The level label holds the localization key followed by the number.
			Assert.Equal("ui_level 1", text(overview, "levelText"));
			// The half-second wait lets the status bar show the balance before its text is
			// compared.
			Play.wait(0.5f);
			Assert.Equal(250000L.toCurrency(), text(Object.FindObjectOfType<CompanyStatusBar>(), "_moneyTotal"));
			// The next level (the developers' F7) brings its unlocks: a bus model and two driver applications.
			int applicants = data.availableDrivers.Count;
			Play.press(UnityEngine.KeyCode.F7);
			// F7 raises the company's level, and the test waits until reputationLevel reaches 2.
			Play.until(() => data.reputationLevel >= 2, "level 2");
			// Reaching level 2 brings three unlocked bus models and two more driver applications.
			Assert.Equal(3, data.unlockedBusModels);
			Assert.Equal(applicants + 2, data.availableDrivers.Count);
			Play.click(tablet.routeButton);
			// Switching pages and back makes the company page show the new level.
			Play.click(tablet.companyButton);
			Assert.Equal("ui_level 2", text(Object.FindObjectOfType<TickCompOverviewEntriesController>(), "levelText"));
			Assert.Equal(3, restart("Money Busses").unlockedBusModels);
		});
	}

	[Fact]
	public void statisticsShowTheCompanyTotalsAndTheLeaderboards()
	{
		inManagement("Stats Busses", () =>
		{
			// The Steam stand-in holds the player's score on the richest players board.
			Play.until(() => Scenes.field<bool>(SteamManager.inst, "_leaderboardHandlesReady"), "the leaderboard handles", 20000);
			Steamworks.SteamUserStats.UploadLeaderboardScore(Scenes.field<System.Collections.Generic.Dictionary<string, Steamworks.SteamLeaderboard_t>>(SteamManager.inst, "leaderboardHandles")["RichestPlayers_sp"],
				Steamworks.ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, 777000, null, 0);
			Play.click(tablet.statisticsButton);
			StatisticsCompanyStatsState stats = Object.FindObjectOfType<StatisticsCompanyStatsState>();
			// A new company owns one bus, and the route count must match the company's data.
			Assert.Equal("1", text(stats, "ownedBussesValue"));
			Assert.Equal(data.busRoutes.Count.ToString(), text(stats, "routesNoValue"));
			Play.click(card<StateButton>(b => b.name == "StatisticsRichestPlayersStateButton"));
			// At least two entries are expected, one for the friends list and one for the global
			// list; each must show rank 1 and the uploaded score.
			Play.until(() => Object.FindObjectsOfType<UIStatisticsLeaderboardEntry>().Length >= 2, "friends and global entries");
			foreach (UIStatisticsLeaderboardEntry entry in Object.FindObjectsOfType<UIStatisticsLeaderboardEntry>())
			{
				Assert.Equal("1", text(entry, "rankText"));
				Assert.Equal(777000.toCurrency(), text(entry, "scoreText"));
			}
		});
	}

	[Fact]
	public void helpShowsTheChaptersAndSectionsOfHelpStateData()
	{
		inManagement("Help Busses", () =>
		{
			Play.click(tablet.infoButton);
			// Only toggles whose label key starts with "help_" are chapter toggles; the keys are
			// sorted because Unity returns the toggles in no fixed order.
			Assert.Equal(new[] { "help_chapter_company", "help_chapter_driving" }, Object.FindObjectsOfType<UIBusToggle>().Select(t => t.GetComponentInChildren<UILocalization>().GetComponent<Text>().text).Where(k => k.StartsWith("help_")).OrderBy(k => k));
			Func<string[]> sections = () => Object.FindObjectsOfType<HelpSectionVisualizer>().Select(v => Scenes.field<UILocalization>(v, "sectionTitle").GetComponent<Text>().text).OrderBy(k => k).ToArray();
			Assert.Equal(new[] { "help_section_drivers", "help_section_routes" }, sections());
			// Choosing the driving chapter must replace the sections, leaving only the tickets
			// section.
			tap(card<UIBusToggle>(t => t.GetComponentInChildren<UILocalization>().GetComponent<Text>().text == "help_chapter_driving"));
			Assert.Equal(new[] { "help_section_tickets" }, sections());
		});
	}

	[Fact]
	public void sessionPageSavesAndReturnsToTheMainMenuOrQuits()
	{
		inManagement("Session Busses", () =>
		{
			Play.click(tablet.settingsButton);
			SettingsMenuSessionState session = Object.FindObjectOfType<SettingsMenuSessionState>();
			// In management there is no drive to resume or leave.
			Assert.False(Scenes.field<UIButton>(session, "resumeGameButton").Element.interactable);
			Assert.False(Scenes.field<UIButton>(session, "backToManagement").Element.interactable);
			Play.click(Scenes.field<UIButton>(session, "toMainMenuButton"));
			Play.until(() => Object.FindObjectOfType<NewCompanyEntry>() != null, "the main menu");
			// The main menu must list the company, and the next start must load it with its
			// tutorial already done.
			Assert.Contains(Object.FindObjectsOfType<LoadedCompanyEntry>(), c => text(c, "companyName") == "Session Busses");
			Assert.True(restart("Session Busses").tutorialDone);
			Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
			Play.click(tablet.settingsButton);
			Play.click(Scenes.field<UIButton>(Object.FindObjectOfType<SettingsMenuSessionState>(), "exitGameButton"));
			// The exit button only asks the host to quit; the test waits until the host records
			// the request.
			Play.until(() => UnityEngine.Host.quitRequested, "quit");
		});
	}

	// ---- the rules the pages rest on ----

	[Fact]
	public void busSellValueReputationLevelsUnlocksAndRouteTimings()
	{
		// Calls the Company and BusRouteRuntime rules directly, setting company data by hand
		// instead of going through a page.
		inManagement("Rule Busses", () =>
		{
			// Sell value: falls with the square of age, from the buy value to 40 % after 104 ticks, in hundreds.
			int bus = data.ownedBusses[0].ID;
			// The sell value works out to 150000 × (1 − 0.6 × (ticks / 104)²), rounded to
			// hundreds. At 52 ticks: 0.6 × 0.25 = 0.15, giving 127500. At 10 ticks the loss is
			// about 832, giving 149168, rounded to 149200. From 104 ticks on it stays at 60000.
			foreach (var ticks in new[] { new[] { 0, 150000 }, new[] { 52, 127500 }, new[] { 104, 60000 }, new[] { 300, 60000 }, new[] { 10, 149200 } })
			{
				data.ticksPassed = ticks[0];
				Assert.Equal(ticks[1], company.getBusSellValue(bus));
			}
			// An id that belongs to no bus gives -1.
			Assert.Equal(-1, company.getBusSellValue(99));
			// Reputation levels: linear between the thresholds, the rest needed to the next one.
			Assert.Equal(1f, Company.calcReputationLevel(0));
			// Halfway between the thresholds, 2500 reputation gives level 1.5, and 2500 more are
			// needed to reach the next level.
			Assert.Equal(1.5f, Company.calcReputationLevel(2500));
			Assert.Equal(2f, Company.calcReputationLevel(5000));
			Assert.Equal(2500, Company.getNeededReputationToNextLevel(2500));
			// Unlocks: the table's entries below the level summed, two more driver applications a level past its end.
			ConfigData.UnlockData level1 = company.getTotalUnlocksOfLevel(1), level3 = company.getTotalUnlocksOfLevel(3), level5 = company.getTotalUnlocksOfLevel(5);
			Assert.Equal(new[] { 2, 3, 1 }, new[] { level1.newBusUnlocks, level1.newDriverApplications, level1.newCompanyGarages });
			// Level 3 is one level past the table's end, so it gets its 7 applications plus 2;
			// level 5, three levels past, gets 7 + 3 × 2 = 13.
			Assert.Equal(new[] { 4, 7 + 2, 1 }, new[] { level3.newBusUnlocks, level3.newDriverApplications, level3.newCompanyGarages });
			Assert.Equal(7 + 6, level5.newDriverApplications);
			// Route timings: the path along the streets (the crossings not counted), 30 km/h, 25 s a stop and 10 s for each of two crossings a stop.
			float oneSide = BusRouteRuntime.calcRouteLength(new System.Collections.Generic.List<int> { 0, 1 });
			Assert.InRange(oneSide, 270f, 310f);
			// At 30 km/h, about 8.33 m/s, the drive time is the length divided by 8.33, plus 25 s
			// at each of the two stops and 10 s for each of the four crossings. The 3 is the
			// precision in decimal places.
			Assert.Equal(oneSide / (30f / 3.6f) + 2 * 25f + 4 * 10f, BusRouteRuntime.calcRouteDuration(new System.Collections.Generic.List<int> { 0, 1 }), 3);
			// The stop list {0, 77} gives a length of 0.
			Assert.Equal(0f, BusRouteRuntime.calcRouteLength(new System.Collections.Generic.List<int> { 0, 77 }));
			// Job offers on a route never driven: the best money stays the highest, by no player.
			Company.CompanyData.RouteInfo offered = company.getBusRoute(company.createNewBusRoute());
			// A route only just created has never been driven, so job-offer results are recorded
			// only by the highest money. bestMoneyBy stays at ulong.MaxValue.
			company.jobOfferFinished(offered, 5000);
			company.jobOfferFinished(offered, 3000);
			Assert.Equal(5000, offered.bestMoney);
			Assert.Equal(ulong.MaxValue, offered.bestMoneyBy);
			// A new tick starts without the last one's bonus reputation.
			company.addTickReputation(15, 10, Company.TickData.Event.PerfectBusStop);
			company.startNewTick(-1, "Driver");
			// The 15 bonus reputation belongs to the old tick; the new tick's data starts at zero.
			Assert.Equal(0, company.getTickData().bonusReputation);
		});
	}
}
