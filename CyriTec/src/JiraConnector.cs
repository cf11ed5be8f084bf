/*
 * Creates an issue through a JSON REST request with HTTP Basic credentials, then posts the
 * screenshot to a second URL built from the id in the response. onAwake appends a trailing slash
 * to the base URL so both URL builders can append paths directly. A failed issue request stops the
 * coroutine and leaves its error for getLastError; _lastError reflects only the issue request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class JiraConnector : GARRETRAMonoBehaviour, SendFeedback.IConnector {
	
	public string jiraURL = string.Empty;
	public string user = string.Empty;
	public string pwd = string.Empty;
	public string project = string.Empty;
	
	private string _lastError = string.Empty;
	
	public string getIssueURL() {
		return jiraURL+"rest/api/2/issue";
	}
	
	public string getAttachmentURL(string issueID) {
		return jiraURL+"issue/"+issueID+"/attachments";
	}
	
	protected override void onAwake () {
		base.onAwake ();
		if(!jiraURL.EndsWith("/")) jiraURL += "/";
		Debug.LogError("NOT FULLY WORKING YET!!");
	}
	
	public string getLastError() {
		return _lastError;
	}
	
	/// <summary>
	/// Backslashes are escaped first so the backslashes added for quotes and control characters are
	/// not doubled again; null becomes an empty string.
	/// </summary>
	private static string escapeJson(string s) {
		if(s == null) return string.Empty;
		return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
	}
	
	public IEnumerator submitFeedback(SendFeedback.FeedbackData data) {
		_lastError = string.Empty;
		
		Dictionary<string,string> headers = new Dictionary<string, string>();
		// The Basic value is the Base64 of the ASCII bytes of user, a colon and pwd.
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String (System.Text.Encoding.ASCII.GetBytes (user+":"+pwd));
		headers["Content-Type"] = "application/json";
		
		string rawData = 
				"{\"fields\":{" +
					"\"project\":" +
					"{\"key\":\""+escapeJson(project)+"\"}," +
					"\"summary\":\""+escapeJson(data.feedback)+"\"," +
					"\"description\":\""+escapeJson(data.feedback)+"\"," +
					"\"issuetype\":{\"name\":\"Task\"}}}"
		;	
		
		WWW w = new WWW(getIssueURL(), System.Text.Encoding.UTF8.GetBytes(rawData), headers);
		yield return w;
		if(w.error != null) {
			Debug.LogError(w.error);
			_lastError = w.error;
			yield break;
		}
		
		Hashtable res = JSON.ParseJSON(w.text);
		string issueID = res["id"] as string;
		
		if(data.screenshotPNG != null) {
			
			// The same header dictionary is reused, so the attachment request keeps the
			// Authorization header and only the content type changes.
			headers["Content-Type"] = "application/octet-stream";
			
			WWW wa = new WWW(getAttachmentURL(issueID), data.screenshotPNG, headers);
			yield return wa;
		}
	}
	
	public bool isActive() {
		return enabled;
	}
}
