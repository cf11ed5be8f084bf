/*
 * Files feedback in a Mantis tracker through its SOAP client. onAwake appends the SOAP endpoint
 * path to the base URL. Each submission looks up the project id by name, adds the issue, then
 * finds the new issue's id by searching for its summary so the JPG screenshot can be attached. The
 * SOAP calls run synchronously inside the coroutine, which yields once at the end. The Get*
 * helpers use the id stored by GetProjectID, so it must run first.
 */
using UnityEngine;
using System;
using System.Collections;

using MantisConnect;

public class MantisConnector : GARRETRAMonoBehaviour, SendFeedback.IConnector
{
    public string mantisurl;
    public string username;
    public string password;
    private MantisConnect.MantisConnect _connector;
    private int _projectid;

	public string projectName = string.Empty;
	public string bugCategory = string.Empty;
	public string feedbackCategory = string.Empty;
	
	/// <summary>
	/// Id of the issue found by the last submission, used as the target for the screenshot
	/// attachment.
	/// </summary>
	int _lastissue = -1;

	protected override void onAwake ()
    {
		mantisurl += "/api/soap/mantisconnect.php";
        _connector = new MantisConnect.MantisConnect();
        _connector.Url = mantisurl;
    }
    public void GetProjectID(string projectname)
    {
        // int.Parse throws on a reply that is not a number, ending the submission with an
        // exception.
        _projectid = int.Parse(_connector.mc_project_get_id_from_name(username, password, projectname));
    }
    public string[] GetProjectCategories()
    {
        return _connector.mc_project_get_categories(username, password, _projectid.ToString());
    }
    public ObjectRef[] GetProjectReproducabilities()
    {
        return _connector.mc_enum_reproducibilities(username, password);
    }
    public ObjectRef[] GetProjectSeverities()
    {
        return _connector.mc_enum_severities(username, password);
    }
    public ObjectRef[] GetProjectPriorities()
    {
        return _connector.mc_enum_priorities(username, password);
    }
    public ObjectRef[] GetProjectStates()
    {
        return _connector.mc_enum_view_states(username, password);
    }
    public ProjectVersionData[] GetProjectVersions()
    {
        return _connector.mc_project_get_versions(username, password, _projectid.ToString());
    }
	
	public string getLastError ()
	{
		// Success is judged only by whether the last submission found a positive issue id
		// (reset when a submission starts).
		return _lastissue <= 0 ? "An error occured during transmission!" : string.Empty;
	}
	
	public IEnumerator submitFeedback (SendFeedback.FeedbackData data)
	{
		_lastissue = -1;
		GetProjectID(projectName);
		
		ObjectRef project = new ObjectRef();
		project.name = projectName;
		project.id = _projectid.ToString();
		
		IssueData issue = new IssueData();
		issue.project = project;
		
		OperatingSystem os = System.Environment.OSVersion; 
		issue.os = os.Platform.ToString();
		issue.os_build = os.Version.ToString();
		issue.date_submitted = DateTime.Now;
		// Version, FPS snapshot, specs and injected extra info are joined with blank lines between
		// them.
		issue.additional_information = data.version + "\n\n" + data.fps + "\n\n" +  data.specs + "\n\n" + data.additionalInfo;
		
		// The summary is the first 120 characters of the feedback: a 300-character text gives
		// characters 0 to 119, and shorter text is used whole.
		issue.summary = data.feedback.Substring(0,Mathf.Min(120,data.feedback.Length));
		issue.description = data.feedback + "\n\nReported by: " + data.contact + "\n\n"+ data.log;
		issue.category = data.isBug ? bugCategory : feedbackCategory;
		
		_connector.mc_issue_add(username, password, issue);
		// The id is found by searching for this exact summary text, so it depends on the tracker
		// matching it.
		_lastissue = int.Parse(_connector.mc_issue_get_id_from_summary(username, password, issue.summary));
		
		if(data.screenshotJPG != null && _lastissue > 0) {
			_connector.mc_issue_attachment_add(username, password, _lastissue.ToString(), "Screenshot.jpg", "jpeg", data.screenshotJPG);
		}
		yield break;
	}

	public bool isActive ()
	{
		return enabled;
	}
}
