using System;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The main menu's front-end jobs (jobs.md §2, 5 to 15), each from the start through the menu's own buttons.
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
}
