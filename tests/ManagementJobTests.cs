using System;
using System.IO;
using CyriTec;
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
	static void inManagement(string name, Action body)
	{
		string folder = Play.newData();
		try
		{
			Play.start(folder, name);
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
}
