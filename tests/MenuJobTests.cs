using System;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The main menu's front-end jobs, each from the start through the menu's own buttons.
[Collection("Host")]
public class MenuJobTests
{
	static T menuRef<T>(string name) { return Scenes.field<T>(Object.FindObjectOfType<MainMenuStateMachine>(), name); }

	static string[] cards()
	{
		return Object.FindObjectsOfType<LoadedCompanyEntry>().Select(c => Scenes.field<Text>(c, "companyName").text).ToArray();
	}

	static void run(Action job)
	{
		string data = Play.newData();
		try
		{
			Play.data = data;
			job();
		}
		finally
		{
			Play.data = null;
			if (Directory.Exists(data)) Directory.Delete(data, true);
		}
	}

	[Fact]
	public void theIntroPausedBeforeItPlaysRunsToItsEndAndTheMenuFollows() => run(() =>
	{
		Play.log.Clear();
		Program.boot(Play.data);
		Play.wait(0.5f);
		Play.press(Config.data.pauseKey);
		VideoObject video = Object.FindObjectOfType<VideoObject>();
		Play.until(() => video.isPlaying(), "the intro playing");
		Assert.False(video.isPaused());
		// The movie ends, as the engine ends it.
		video.movie.Stop();
		Play.until(() => Play.log.Contains("All videos done! Moving to next scene..."), "the intro's end");
	});

	[Fact]
	public void deleteCompanyAsksAndRemovesItsSave() => run(() =>
	{
		Play.start(Play.data, "Doomed");
		Play.start(Play.data);
		string save = Path.Combine(BUSSaveGamesManager.getSavesPath(), "Doomed.save");
		LoadedCompanyEntry card = Object.FindObjectOfType<LoadedCompanyEntry>();
		Play.click(Scenes.field<UIButton>(card, "cardButton"));
		Play.click(Scenes.field<UIButton>(card, "deleteButton"));
		Play.answer("dlg_deleteCompany_title", "buttonNo");
		Assert.True(File.Exists(save));
		Play.click(Scenes.field<UIButton>(card, "deleteButton"));
		Play.answer("dlg_deleteCompany_title", "buttonOkYes");
		Assert.False(File.Exists(save));
		Play.until(() => Object.FindObjectOfType<NewCompanyEntry>() != null && cards().Length == 0, "the cards refilled");
	});

	[Fact]
	public void quitAsksAndQuits() => run(() =>
	{
		Play.start();
		Play.click(menuRef<UIButton>("quitButton"));
		Play.answer("dlg_quitGame_title", "buttonNo");
		Assert.False(Host.quitRequested);
		Play.click(menuRef<UIButton>("quitButton"));
		Play.answer("dlg_quitGame_title", "buttonOkYes");
		Assert.True(Host.quitRequested);
	});

	[Fact]
	public void creditsShowTheFileAndGoBackToTheMenu() => run(() =>
	{
		Play.start();
		Play.click(menuRef<UIButton>("creditsButton"));
		Play.until(() => Object.FindObjectOfType<CreditsBehavior>() != null && Object.FindObjectOfType<CreditsBehavior>().creditsText.text != "", "the credits");
		Assert.Equal("<Not Found>", Object.FindObjectOfType<CreditsBehavior>().creditsText.text);
		Play.click(Object.FindObjectOfType<CreditsBehavior>().backButton);
		Play.until(() => Object.FindObjectOfType<MainMenuStateMachine>() != null, "the main menu");
		File.WriteAllText(Path.Combine(Play.data, "credits.txt"), "Made by everyone");
		Play.click(menuRef<UIButton>("creditsButton"));
		Play.until(() => Object.FindObjectOfType<CreditsBehavior>() != null && Object.FindObjectOfType<CreditsBehavior>().creditsText.text == "Made by everyone", "the credits text");
		Play.press(KeyCode.Escape);
		Assert.Equal(Scenes.credits, Application.loadedLevelName);
		Play.wait(20);
		Play.press(KeyCode.Space);
		Assert.Equal(Scenes.mainMenu, Application.loadedLevelName);
	});

	[Fact]
	public void changelogOpensOnceForANewVersion() => run(() =>
	{
		Play.start();
		Play.until(() => Host.guiText.Contains("Changelog v" + BuildInfo.version), "the changelog window");
		Assert.Contains("<Not Found>", Host.guiText);
		Assert.Equal(BuildInfo.version, PlayerPrefs.GetString("lastVersionLaunched"));
		Host.pressGUI("Close");
		Play.until(() => Host.guiText.Contains("Changelog"), "the changelog button");
		File.WriteAllText(Path.Combine(Play.data, "changelog.txt"), "v1.0: buses");
		Play.start();
		Play.wait(1);
		Assert.DoesNotContain("Changelog v" + BuildInfo.version, Host.guiText);
		Host.pressGUI("Changelog");
		Play.until(() => Host.guiText.Contains("v1.0: buses"), "the changelog text");
	});

	[Fact]
	public void languageFollowsSteam() => run(() =>
	{
		string steam = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
		try
		{
			Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "german");
			Play.start();
			Assert.NotNull(Object.FindObjectOfType<SteamLanguageEnforcer>());
			Play.until(() => Language.CurrentLanguage() == LanguageCode.DE, "German");
			Assert.Equal("de-DE", Registry.currLanguageCultureInfo.Name);
			Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "klingon");
			Play.start();
			Play.until(() => Language.CurrentLanguage() == LanguageCode.EN, "English");
			Assert.Equal("en-US", Registry.currLanguageCultureInfo.Name);
		}
		finally
		{
			Environment.SetEnvironmentVariable("STEAM_LANGUAGE", steam);
			Language.SwitchLanguage(LanguageCode.EN);
		}
	});

	static string modIni(string pack, string mod, string type, bool on, string settings = "")
	{
		string dir = Path.Combine(Play.data, "Modding", pack, mod, "Data");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, type + ".ini"), "[General]\nName=" + mod + "\nActive=" + (on ? 1 : 0) + "\nBaseFolder=Files\n" + settings);
		return Path.Combine(dir, type + ".ini");
	}

	static bool active(string ini)
	{
		var parser = new INIParser();
		parser.Open(ini);
		return parser.ReadValue("General", "Active", false);
	}

	/// <summary>The mod pack rows in list order.</summary>
	static ModPackEntry[] packRows()
	{
		ModPackEntriesController list = Object.FindObjectOfType<ModPackEntriesController>();
		return Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i)).SelectMany(t => t.GetComponentsInChildren<ModPackEntry>()).ToArray();
	}

	// A row shows the mod folder's path after its last backslash: here, where paths use '/', the whole path.
	static string rowName(ModPackEntry row) { return Path.GetFileName(Scenes.field<Text>(row, "modPackNameText").text); }

	[Fact]
	public void modsMenuTogglesReordersAndTurnsAllOff() => run(() =>
	{
		string traffic = modIni("PackA", "Rush", "Traffic", false), music = modIni("PackB", "Tunes", "Music", false);
		Directory.CreateDirectory(Path.Combine(Play.data, "Modding", "Broken", "One"));
		Directory.CreateDirectory(Path.Combine(Play.data, "Modding", "Broken", "Two"));
		Play.start();
		Play.click(menuRef<UIButton>("modsButton"));
		Play.until(() => packRows().Length == 2, "the mod packs");
		Assert.Contains("Error: Only single folders are allowed for mod staging directories", Play.log);
		Play.click(Scenes.field<UIToggle>(Object.FindObjectsOfType<ModEntry>().First(m => Scenes.field<Text>(m, "modNameText").text == "Rush"), "entryToggle"));
		Assert.True(active(traffic));
		string last = rowName(packRows()[1]);
		Play.click(Scenes.field<UIButton>(packRows()[1], "prioUpButton"));
		Assert.Equal(last, rowName(packRows()[0]));
		ModMenuState menu = Object.FindObjectOfType<ModMenuState>();
		Play.click(Scenes.field<UIButton>(menu, "turnOffButton"));
		Assert.False(active(traffic) || active(music));
		Play.click(Scenes.field<UIButton>(menu, "doneButton"));
		Assert.IsType<CompaniesMenuState>(Object.FindObjectOfType<MainMenuStateMachine>().getCurrentState());
		Play.start();
		Play.click(menuRef<UIButton>("modsButton"));
		Play.until(() => packRows().Length == 2, "the mod packs again");
		Assert.Equal(last, rowName(packRows()[0]));
	});

	[Fact]
	public void activeModsApplyWhenTheGameStarts() => run(() =>
	{
		modIni("Pack", "Mod", "Traffic", true, "[Traffic Settings]\nMaxVehicleCount=7\nVehicleSpawnInterval=2.5\nStartVehicleCount=3\n[Passenger Settings]\nMaxPassengerCount=11\nPassengerSpawnInterval=4\n");
		modIni("Pack", "Mod", "Bus", true, "[Settings]\nBusses=Red\n[Red]\nBase=0\nModel=red.dae\nName=Red Bus\nMeshes=Body\n[Body]\nMaterials=Paint\n[Paint]\nShader=Standard\nBlendMode=Opaque\nColor=1,0,0\n");
		modIni("Pack", "Mod", "Music", true);
		modIni("Pack", "Mod", "Decals", false);
		string files = Path.Combine(Play.data, "Modding", "Pack", "Mod", "Data", "Files");
		Directory.CreateDirectory(files);
		File.WriteAllText(Path.Combine(files, "red.dae"), "<COLLADA/>");
		File.WriteAllBytes(Path.Combine(files, "song.ogg"), new byte[16]);
		Play.start(Play.data, "Modded");
		ModManager mods = Object.FindObjectOfType<ModManager>();
		AIDirector director = Object.FindObjectOfType<AIDirector>();
		// The Traffic mod's limits hold in a drive (rain takes its share of the passengers, as from any limit).
		Play.answer("dlg_tutorial", "buttonNo");
		Play.until(() => Play.state<CompanyManagementController>() != null && TabletMenuStateMachine.inst.getCurrentState() != null, "management");
		Drive.route();
		Play.wait(5f);
		bool rain = Object.FindObjectOfType<WeatherSystem>().getCurrentWeather() == WeatherSystem.Weather.Rain;
		Assert.Equal(new[] { "7", "2.5", "3", rain ? "7" : "11", "4" }, new object[] { director.getTrafficDirector().maxTotalVehicleCount, director.getTrafficDirector().spawnInterval,
			director.getTrafficDirector().initialSpawnCount, director.getPassengerDirector().maxPassengerCount, director.getPassengerDirector().spawnInterval }.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
		Assert.InRange(director.getTrafficDirector().getVehicleCount(), 3, 7);
		Assert.Equal("Red Bus", Config.data.getBusDB()["0_0_0"].modelName);
		// A colour the material leaves out takes the mod manager's default.
		BusMod.MaterialEntry paint = mods.getActiveMods().Select(m => m.mod).OfType<BusMod>().Single().modEntries["Red"].meshMatEntries["Body"].Single();
		Assert.Equal(new[] { Color.red, Color.black }, new[] { paint.mainColor, paint.specColor });
		Assert.Single(mods.ModPlaylist);
		Assert.Equal(new[] { ModManager.ModType.Music, ModManager.ModType.Bus, ModManager.ModType.Traffic }, mods.getActiveMods().Select(m => m.type).ToArray());
	});

	/// <summary>Opens the main menu's settings panel on the page of type T (its tab button) and returns the page.</summary>
	static T settingsPage<T>() where T : BasicMenuState
	{
		if (!menuRef<GameObject>("settingsStateObject").activeSelf) Play.click(menuRef<UIButton>("settingsButton"));
		Play.click(Object.FindObjectsOfType<StateButton>().First(b => Scenes.field<BasicMenuState.Type>(b, "switchToState").Value == typeof(T)));
		return Object.FindObjectOfType<T>();
	}

	static void closeSettings()
	{
		Play.click(menuRef<UIButton>("settingsCancelButton"));
		Assert.False(menuRef<GameObject>("settingsStateObject").activeSelf);
	}

	/// <summary>Opens the dropdown and picks its element with this text.</summary>
	static void pick(Component dropdown, string text)
	{
		Play.click(dropdown);
		Play.click(Scenes.field<RectTransform>(dropdown, "elementContainer").GetComponentsInChildren<UIBasicDropdownElement>().First(e => e.getElementString() == text));
	}

	[Fact]
	public void gameSettingsAreSavedAndReadBack() => run(() =>
	{
		Play.start();
		Play.click(menuRef<UIButton>("settingsButton"));
		SettingsMenuGameState game = Object.FindObjectOfType<SettingsMenuGameState>();
		Play.click(Scenes.field<UIToggle>(game, "subtitlesToggle"));
		Play.slide(Scenes.field<UISlider>(game, "firstPersonFovSlider"), 120);
		closeSettings();
		Play.start();
		Assert.False(CustomSettings.data.showSubtitles);
		Assert.Equal(90, CustomSettings.data.firstPersonFoV);
		Assert.False(Scenes.field<UIToggle>(settingsPage<SettingsMenuGameState>(), "subtitlesToggle").Element.isOn);
	});

	[Fact]
	public void graphicsSettingsAreAppliedSavedAndReadBack() => run(() =>
	{
		try
		{
			Play.start();
			SettingsMenuGraphicsState graphics = settingsPage<SettingsMenuGraphicsState>();
			pick(Scenes.field<UIResolutionDropdown>(graphics, "resolutionDropdown"), "1920x1080");
			pick(Scenes.field<UIResolutionDropdown>(graphics, "resolutionDropdown"), "1280x720");
			pick(Scenes.field<UILocalizedDropdown>(graphics, "qualitySettingsDropdown"), "ui_settings_quality_low");
			Assert.Equal(new[] { 1280, 720, 1 }, new[] { Screen.width, Screen.height, QualitySettings.GetQualityLevel() });
			Assert.Equal(180, CustomSettings.data.viewDistance);
			Play.slide(Scenes.field<UISlider>(graphics, "viewDistanceSlider"), 250);
			// The quality picked again changes nothing.
			pick(Scenes.field<UILocalizedDropdown>(graphics, "qualitySettingsDropdown"), "ui_settings_quality_low");
			Assert.Equal(250, CustomSettings.data.viewDistance);
			closeSettings();
			Play.start();
			Assert.Equal(250, CustomSettings.data.viewDistance);
			Assert.False(CustomSettings.data.usePSESSAO);
			Assert.Equal(250, Scenes.field<UISlider>(settingsPage<SettingsMenuGraphicsState>(), "viewDistanceSlider").Element.value);
		}
		finally
		{
			Screen.SetResolution(1920, 1080, true);
			QualitySettings.SetQualityLevel(5);
		}
	});

	[Fact]
	public void audioSettingsAreAppliedSavedAndReadBack() => run(() =>
	{
		Play.start();
		SettingsMenuAudioState audio = settingsPage<SettingsMenuAudioState>();
		string[] sliders = { "masterVolume", "musicVolume", "sfxVolume", "speechVolume", "ambientVolume" };
		for (int i = 0; i < sliders.Length; i++)
			Play.slide(Scenes.field<UISlider>(audio, sliders[i]), 10 * (i + 1));
		Assert.Equal(0.2f, MusicManager.musicVolume, 3);
		Play.start();
		var s = CustomSettings.data;
		Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f }, new[] { s.audioGlobalVolume, s.audioMusicVolume, s.audioFXVolume, s.audioSpeechVolume, s.audioAmbientVolume });
		Assert.Equal(0.2f, MusicManager.musicVolume, 3);
	});

	static ControlSettingsEntry controlRow(string action)
	{
		return Object.FindObjectsOfType<ControlSettingsEntry>().First(e => Scenes.field<string>(e, "controlName") == action);
	}

	static string hornKey() { return Scenes.field<Text>(controlRow(InputSetup.soundHorn), "primaryKeyText").text; }

	[Fact]
	public void controlsAreReboundInvertedResetSavedAndReadBack() => run(() =>
	{
		Play.start();
		SettingsMenuControlsState controls = settingsPage<SettingsMenuControlsState>();
		Assert.Equal("H", hornKey());
		Play.click(Scenes.field<UIButton>(controlRow(InputSetup.soundHorn), "primaryKeyButton"));
		Play.press(KeyCode.M);
		Play.answer("ui_settings_dialog_conflictKeyBinding_Title", "buttonNo");
		Assert.Equal("H", hornKey());
		Play.click(Scenes.field<UIButton>(controlRow(InputSetup.soundHorn), "primaryKeyButton"));
		Play.press(KeyCode.K);
		Assert.Equal("K", hornKey());
		// With no saved controls read at the start, reset still restores the defaults.
		Play.click(Scenes.field<UIButton>(controls, "resetButton"));
		Play.answer("ui_settings_dialog_resetKeyBinding_Title", "buttonOkYes");
		Assert.Equal("H", hornKey());
		Play.click(Scenes.field<UIButton>(controlRow(InputSetup.soundHorn), "primaryKeyButton"));
		Play.press(KeyCode.K);
		Play.click(Scenes.field<UIToggle>(Object.FindObjectOfType<ControlSettingsAxisInvert>(), "axisInvertToggle"));
		closeSettings();
		Play.start();
		Assert.Equal("K", InputSetup.getAssignedButton(InputSetup.soundHorn));
		controls = settingsPage<SettingsMenuControlsState>();
		Assert.True(Scenes.field<UIToggle>(Object.FindObjectOfType<ControlSettingsAxisInvert>(), "axisInvertToggle").Element.isOn);
		Play.click(Scenes.field<UIButton>(controls, "resetButton"));
		Play.answer("ui_settings_dialog_resetKeyBinding_Title", "buttonOkYes");
		Assert.Equal("H", hornKey());
		closeSettings();
		Play.start();
		Assert.Equal("H", InputSetup.getAssignedButton(InputSetup.soundHorn));
	});
}
