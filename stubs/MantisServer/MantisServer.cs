// Stand-in for the bug tracker's SOAP service (MantisConnect, rpc/encoded SOAP 1.1): answers the operations
// MantisConnector calls and keeps projects, issues and attachments in memory. Any credentials are accepted.
// Usage: MantisServer <port> <project>[:<category>,<category>...] ...
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public class MantisServer
{
	public class Attachment { public int id; public string name, fileType; public byte[] content; }
	public class Issue { public int id, project; public string category, summary, description, additional_information; public List<Attachment> attachments = new List<Attachment>(); }
	class Project { public int id; public string name; public string[] categories; }

	static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", enc = "http://schemas.xmlsoap.org/soap/encoding/",
		xsi = "http://www.w3.org/2001/XMLSchema-instance", xsd = "http://www.w3.org/2001/XMLSchema", tns = "http://futureware.biz/mantisconnect";
	/// <summary>
	/// Fixed lists in this stub; MantisConnect returns the enumeration values configured on its
	/// server, which can differ from these.
	/// </summary>
	static readonly Dictionary<string, string> enums = new Dictionary<string, string> {
		{ "mc_enum_reproducibilities", "10:always,30:sometimes,50:random,70:have not tried,90:unable to reproduce,100:N/A" },
		{ "mc_enum_severities", "10:feature,20:trivial,30:text,40:tweak,50:minor,60:major,70:crash,80:block" },
		{ "mc_enum_priorities", "10:none,20:low,30:normal,40:high,50:urgent,60:immediate" },
		{ "mc_enum_view_states", "10:public,50:private" },
	};

	readonly List<Project> projects = new List<Project>();
	public readonly List<Issue> issues = new List<Issue>();
	int attachmentCount;
	XElement body;
	readonly HttpListener listener = new HttpListener();

	public MantisServer(int port, IEnumerable<string> projectArgs)
	{
		foreach (string arg in projectArgs) {
			string[] parts = arg.Split(new[] { ':' }, 2);
			projects.Add(new Project { id = projects.Count + 1, name = parts[0], categories = parts.Length > 1 ? parts[1].Split(',') : new string[0] });
		}
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(serve) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Close(); }

	public static void Main(string[] args)
	{
		new MantisServer(int.Parse(args[0]), args.Skip(1));
		Console.WriteLine("MantisConnect SOAP stand-in on http://127.0.0.1:" + args[0] + "/ (projects: " + string.Join(", ", args.Skip(1)) + ")");
		Thread.Sleep(Timeout.Infinite);
	}

	void serve()
	{
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch (Exception) { return; }
			XElement reply;
			try {
				body = XDocument.Load(ctx.Request.InputStream).Root.Element(soap + "Body");
				XElement call = body.Elements().First();
				lock (issues) reply = new XElement(tns + (call.Name.LocalName + "Response"), answer(call.Name.LocalName, name => part(call, name)));
				ctx.Response.StatusCode = 200;
			} catch (Exception e) {
				reply = new XElement(soap + "Fault", new XElement("faultcode", "SOAP-ENV:" + (e is ArgumentException ? "Client" : "Server")), new XElement("faultstring", e.Message), new XElement("detail"));
				ctx.Response.StatusCode = 500;
			}
			XElement envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", soap), new XAttribute(XNamespace.Xmlns + "SOAP-ENC", enc),
				new XAttribute(XNamespace.Xmlns + "xsi", xsi), new XAttribute(XNamespace.Xmlns + "xsd", xsd), new XAttribute(XNamespace.Xmlns + "ns1", tns),
				new XElement(soap + "Body", new XAttribute(soap + "encodingStyle", enc.NamespaceName), reply));
			byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
			ctx.Response.ContentType = "text/xml; charset=utf-8";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	// A parameter of the call, following SOAP-encoded multi-references (href="#id").
	XElement part(XElement parent, string name)
	{
		XElement e = parent.Element(name);
		string href = (string)e?.Attribute("href");
		return href == null ? e : body.Elements().First(x => (string)x.Attribute("id") == href.Substring(1));
	}

	object answer(string op, Func<string, XElement> arg)
	{
		switch (op) {
		case "mc_project_get_id_from_name":
			return value("xsd:integer", findProject((string)arg("project_name")).id);
		case "mc_project_get_categories":
			return array("xsd:string", findProject((int)arg("project_id")).categories.Select(c => value("xsd:string", c)));
		// In this stub a known project always has an empty list of versions, unlike MantisConnect,
		// which returns the versions defined for that project.
		case "mc_project_get_versions":
			findProject((int)arg("project_id"));
			return array("ns1:ProjectVersionData", new XElement[0]);
		case "mc_issue_add": {
			XElement data = arg("issue");
			Func<string, XElement> issue = name => part(data, name);
			XElement projectRef = issue("project"), projectId = part(projectRef, "id");
			Project project = projectId != null && (int)projectId != 0 ? findProject((int)projectId) : findProject((string)part(projectRef, "name"));
			// Only project, category, summary, description and additional_information are kept, so
			// the other fields of the issue, such as priority or severity, are ignored here, while
			// MantisConnect stores them with the issue.
			Issue added = new Issue { id = issues.Count + 1, project = project.id, category = (string)issue("category"), summary = (string)issue("summary"), description = (string)issue("description"), additional_information = (string)issue("additional_information") };
			issues.Add(added);
			Console.WriteLine("New issue #" + added.id + " in " + project.name + " [" + added.category + "]: " + added.summary);
			return value("xsd:integer", added.id);
		}
		case "mc_issue_get_id_from_summary":
			return value("xsd:integer", issues.Where(i => i.summary == (string)arg("summary")).Select(i => i.id).FirstOrDefault());
		case "mc_issue_attachment_add": {
			int id = (int)arg("issue_id");
			Issue issue = issues.FirstOrDefault(i => i.id == id) ?? throw new ArgumentException("Issue " + id + " not found.");
			Attachment a = new Attachment { id = ++attachmentCount, name = (string)arg("name"), fileType = (string)arg("file_type"), content = Convert.FromBase64String((string)arg("content")) };
			issue.attachments.Add(a);
			return value("xsd:integer", a.id);
		}
		default:
			if (!enums.ContainsKey(op))
				throw new NotSupportedException("Operation " + op + " is not available.");
			return array("ns1:ObjectRef", enums[op].Split(',').Select(e => new XElement("item", new XAttribute(xsi + "type", "ns1:ObjectRef"),
				value("xsd:integer", e.Split(':')[0], "id"), value("xsd:string", e.Split(':')[1], "name"))));
		}
	}

	Project findProject(string name) { return projects.FirstOrDefault(p => p.name == name) ?? throw new ArgumentException("Project '" + name + "' does not exist."); }
	Project findProject(int id) { return projects.FirstOrDefault(p => p.id == id) ?? throw new ArgumentException("Project " + id + " does not exist."); }

	static XElement value(string type, object v, string name = "return") { return new XElement(name, new XAttribute(xsi + "type", type), v); }

	static XElement array(string itemType, IEnumerable<XElement> items)
	{
		XElement[] list = items.Select(i => { i.Name = "item"; return i; }).ToArray();
		return new XElement("return", new XAttribute(xsi + "type", "SOAP-ENC:Array"), new XAttribute(enc + "arrayType", itemType + "[" + list.Length + "]"), list);
	}
}
