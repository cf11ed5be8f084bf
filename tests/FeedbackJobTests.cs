using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Job 49: feedback from the start. F4 in the game scene opens the window (SendFeedbackMainState picks the connector by the Steam id),
// the player types into its IMGUI, presses Submit and Bug, and the report reaches the replacement bug tracker or the developers' form.
[Collection("Host")]
public class FeedbackJobTests
{
	const string text = "The bus door stays open after leaving the stop, and the passengers who were still boarding are left standing on the street.";

	static int freePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>The key that opens the window, the text typed into its feedback area, Submit, Bug; returns the window's text once the submission ended.</summary>
	static string submitBug(KeyCode key)
	{
		Play.press(key);
		Assert.Contains("Give Feedback", Host.guiText);
		Host.typeGUI(1, text);
		Host.pressGUI("Submit");
		Host.step();
		Host.pressGUI("Bug");
		Play.until(() => Host.guiText.Contains("Thank you!") || Host.guiText.Contains("Sorry! An error occurred during transmission:"), "the submission's end");
		return string.Join("\n", Host.guiText);
	}

	/// <summary>Starts the game with these settings (the tracker at a free port, nothing listening yet); they are put back afterwards.</summary>
	static void run(string steamId, string formUrl, Action test)
	{
		string[] names = { "STEAM_USER_ID", "BUG_FORM_URL", "MANTIS_URL" }, values = { steamId, formUrl, "http://127.0.0.1:" + freePort() };
		string[] before = names.Select(Environment.GetEnvironmentVariable).ToArray();
		for (int i = 0; i < names.Length; i++) Environment.SetEnvironmentVariable(names[i], values[i]);
		try {
			Play.start(Play.newData(), "Feedback Busses");
			test();
		} finally {
			for (int i = 0; i < names.Length; i++) Environment.SetEnvironmentVariable(names[i], before[i]);
			Directory.Delete(Play.data, true);
		}
	}

	[Fact]
	public void bugReportBecomesAnIssueWithTheScreenshot()
	{
		run(null, null, () => {
			// No server listening yet: the window shows the connector's error.
			Assert.Contains("Sorry! An error occurred during transmission:\nAn error occured during transmission!", submitBug(KeyCode.F4));
			Host.pressGUI("Close");
			Play.until(() => Play.state<TutorialController>() != null, "back in the tutorial");

			var server = new MantisServer(new Uri(Environment.GetEnvironmentVariable("MANTIS_URL")).Port, new[] { "Game:bug,feedback" });
			try {
				// F8, the window's own key, opens it in any state.
				Assert.Contains("Your feedback has been submitted!", submitBug(KeyCode.F8));
				MantisServer.Issue issue = server.issues.Single();
				Assert.Equal((1, "bug", text.Substring(0, 120)), (issue.project, issue.category, issue.summary));
				Assert.StartsWith(text + "\n\nReported by: \n\n", issue.description);
				Assert.Contains("Loaded Company: Feedback Busses", issue.description);
				Assert.StartsWith(BuildInfo.getBuildLevelInfo() + "\n\nFPS metrics: ", issue.additional_information);
				Assert.Contains(SystemSpecs.getInfo(), issue.additional_information);
				MantisServer.Attachment shot = issue.attachments.Single();
				Assert.Equal(("Screenshot.jpg", "jpeg", (byte)0xFF, (byte)0xD8), (shot.name, shot.fileType, shot.content[0], shot.content[1]));

				// The tracker down again: the next report shows the error, not the last report's success.
				server.Stop();
				Host.pressGUI("Close");
				Host.step(2);
				Assert.Contains("Sorry! An error occurred during transmission:\nAn error occured during transmission!", submitBug(KeyCode.F8));
			} finally {
				server.Stop();
			}
		});
	}

	[Fact]
	public void developerBugReportIsPostedToTheBugForm()
	{
		string url = "http://127.0.0.1:" + freePort() + "/";
		var form = new HttpListener();
		form.Prefixes.Add(url);
		form.Start();
		Task<string> posted = form.GetContextAsync().ContinueWith(t => {
			string body = new StreamReader(t.Result.Request.InputStream).ReadToEnd();
			t.Result.Response.Close();
			return body;
		});
		try {
			run("76561190000000003", url, () => {
				Assert.Contains("Your feedback has been submitted!", submitBug(KeyCode.F4));
				Assert.Contains("name=\"feedback\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + text + "\r\n", posted.Result);
				Assert.Contains("name=\"type_feedback\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n1\r\n", posted.Result);
				Assert.Contains("name=\"fileUpload\"; filename=\"screenShot.png\"", posted.Result);
			});
		} finally {
			form.Close();
		}
	}
}
