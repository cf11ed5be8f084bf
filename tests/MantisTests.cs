using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web.Services.Protocols;
using MantisConnect;
using Xunit;

public class MantisTests
{
	static MantisConnect.MantisConnect connect(out MantisServer server)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new MantisServer(port, new[] { "Game:bug,feedback" });
		return new MantisConnect.MantisConnect { Url = "http://127.0.0.1:" + port + "/api/soap/mantisconnect.php" };
	}

	[Fact]
	public void issueWithAttachmentIsFoundBySummary()
	{
		MantisConnect.MantisConnect client = connect(out MantisServer server);
		try {
			string projectId = client.mc_project_get_id_from_name("u", "p", "Game");
			Assert.Equal(new[] { "bug", "feedback" }, client.mc_project_get_categories("u", "p", projectId));
			client.mc_issue_add("u", "p", new IssueData { summary = "first", category = "bug", project = new ObjectRef { id = projectId, name = "Game" } });
			client.mc_issue_add("u", "p", new IssueData { summary = "crash on load", category = "bug", project = new ObjectRef { id = projectId, name = "Game" } });
			string id = client.mc_issue_get_id_from_summary("u", "p", "crash on load");
			Assert.Equal("2", id);
			client.mc_issue_attachment_add("u", "p", id, "Screenshot.jpg", "jpeg", new byte[] { 1, 2, 3 });
			Assert.Equal(new byte[] { 1, 2, 3 }, server.issues[1].attachments.Single().content);
		} finally {
			server.Stop();
		}
	}

	[Fact]
	public void unknownProjectGivesSoapFault()
	{
		MantisConnect.MantisConnect client = connect(out MantisServer server);
		try {
			Assert.Throws<SoapException>(() => client.mc_project_get_id_from_name("u", "p", "Nope"));
		} finally {
			server.Stop();
		}
	}
}
