/*
 * Sends one feedback report as a multipart HTTP form POST to the configured url, with the key sent
 * as a form field. submitFeedback is a coroutine the caller must run to completion before reading
 * getLastError, which then holds the request's error text or an empty string.
 */
using UnityEngine;
using System.Collections;

public class GARRETRABugConnector : GARRETRAMonoBehaviour, SendFeedback.IConnector {

	public string url = string.Empty;
	public string key = string.Empty;
	
	private string _lastError = string.Empty;
	
	public string getLastError() {
		return _lastError;
	}

	public IEnumerator submitFeedback (SendFeedback.FeedbackData data)
	{		
		_lastError = string.Empty;
		
		WWWForm form = new WWWForm();
		form.AddField("key", key);
		// The screenshot part is added only when PNG bytes exist; the text fields are sent even
		// when empty.
		if(data.screenshotPNG != null) {
			form.AddBinaryData("fileUpload", data.screenshotPNG, "screenShot.png", "image/png");
		}
		form.AddField("contact", data.contact);
		form.AddField("feedback", data.feedback);
		form.AddField("type_feedback", data.isBug ? 1 : 0);
		form.AddField("specs", data.specs);
		form.AddField("fps", data.fps);
		form.AddField("version", data.version);
		form.AddField("log", data.log);
		form.AddField("additionalInfo", data.additionalInfo);
		
		WWW w = new WWW(url, form);
		yield return w;
		if(w.error != null) {
			Debug.LogError(w.error);
			_lastError = w.error;
		}
	}

	public bool isActive ()
	{
		return enabled;
	}
}
