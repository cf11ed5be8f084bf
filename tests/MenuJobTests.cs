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
}
