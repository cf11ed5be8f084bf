/*
 * In-game feedback form toggled by a key. When the window opens it captures an FPS summary, a
 * scaled screenshot and text from registered injectors, and applies a timescale modifier that is
 * reset when it closes. Submitting builds one FeedbackData and passes it in turn to each
 * IConnector component on the same GameObject that reports itself active, concatenating their
 * error strings. A log callback keeps a bounded list of recent log lines and a coroutine keeps a
 * rolling FPS history; both go into the report.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SendFeedback : GARRETRAMonoBehaviour {

	public KeyCode showOnKey = KeyCode.F8;
	public bool showGUI = false;
	/// <summary>
	/// Timescale modifier set under the key SendFeedback while the window is open; 1.0 leaves speed
	/// unchanged.
	/// </summary>
	public float timeScaleDuringFeedback = 1.0f;
	/// <summary>
	/// Clamped to 0..1 in onStart; 0.5 halves both screenshot dimensions.
	/// </summary>
	public float screenshotScalingFactor = 0.5f;
	/// <summary>
	/// Cap on retained log lines; the oldest is dropped once the count exceeds it.
	/// </summary>
	public int numberOfLogLinesToSend = 50;
	
	private bool _showSentScreen = false;
	private bool _lastTimeSuccess = false;
	private string _lastError = string.Empty;
	private bool _submitting = false;
	
	private string _feedback = string.Empty;
	private string _contact = string.Empty;
	private byte[] _tmpScreenshotBufferPNG = null;
	private byte[] _tmpScreenshotBufferJPG = null;
	
	/// <summary>
	/// showGUI as it was on the previous OnGUI call, used to detect the open and close transitions.
	/// </summary>
	private bool _lastShowGUI = false;
	
	private Rect _windowRect = new Rect(0,0,400,550);
		
	/// <summary>
	/// Number of 50-frame FPS samples kept, so roughly the last 1500 frames.
	/// </summary>
	private int _fpsHistorySize = 30;
	private LinkedList<float> _fpsHistory = new LinkedList<float>();
	private string _fpsSnapshot = string.Empty;
	
	private bool _showPopup = false;
	private Rect _popUpRect = new Rect(0,0,250,140);
	
	public void setContact(string contact) { _contact = contact; }
	
	
	public interface IConnector {
		string getLastError();
		IEnumerator submitFeedback(FeedbackData data);
		bool isActive();
	}
	
	/// <summary>
	/// Returns every component on this GameObject implementing IConnector, active or not;
	/// sendFeedbackCo skips the inactive ones.
	/// </summary>
	List<IConnector> getActiveConnectors() {
		Component[] comp = HelperFunctions.getComponentsImplementingInterface(gameObject, typeof(IConnector));
		List<IConnector> ret = new List<IConnector>(comp.Length);
		foreach(Component c in comp) {
			IConnector connector = (IConnector)c;
			ret.Add(connector);
		}
		return ret;
	}

	protected override void onStart () {
		screenshotScalingFactor = Mathf.Clamp01(screenshotScalingFactor);
		// Centres the window on the screen centre shifted by 50 times Vector.Up2; the popup shares
		// that centre.
		_windowRect.center = new Vector2(Screen.width,Screen.height) * 0.5f - Vector.Up2*50;
		_popUpRect.center = _windowRect.center;
		
		// Unregistered in onDestroy so the callback does not outlive this component.
		GARRETRALogCallback.RegisterLogCallback(addLogLine);
	}
	
	protected override void onEnable()
	{
		StartCoroutine(updateMetricsCo());
	}

	protected override void onDestroy() {
		GARRETRALogCallback.UnregisterLogCallback(addLogLine);
	}
	
	private LinkedList<string> _logMessages = new LinkedList<string>();
	public void addLogLine(string msg, string stackTrace, LogType type) {
		// Unity log entries become "Type: message --- stack trace" before being timestamped.
		string line = type.ToString() + ": " + msg + " --- " + stackTrace;
		addLogLine(line);
	}
	
	public void addLogLine(string line) {
		_logMessages.AddLast("["+System.DateTime.Now.ToString()+"] "+line);
		// Keeps a rolling window: with the default of 50, the 51st line evicts the oldest.
		if(_logMessages.Count > numberOfLogLinesToSend) {
			_logMessages.RemoveFirst();
		}
	}
	
	private string getLastLogLines() {
		string ret = string.Empty;
		foreach(string str in _logMessages)
			ret += str + "\n";
		return ret;
	}
	
	protected void OnGUI() {
		
		// On the call where showGUI turns on, FPS, screenshot and injector text are captured once
		// and the slowdown applied; on the call where it turns off, the modifier goes back to 1.
		if(!_lastShowGUI && showGUI) {
			takePerformanceSnapshot();
			takeScreenshot();
			_additionalFeedbackString = string.Empty;
			// Injector exceptions are caught, so a throwing injector stops the remaining ones but
			// not the opening of the window.
			try {
				if(_additionalFeedbackCallbacks != null) {
					_additionalFeedbackCallbacks(ref _additionalFeedbackString);
				}
			} catch { }
			GARRETRATime.setTimescaleModifier("SendFeedback",timeScaleDuringFeedback);
		} else if(_lastShowGUI && !showGUI) {
			GARRETRATime.setTimescaleModifier("SendFeedback",1.0f);
		}
		
		_lastShowGUI = showGUI;
		
		if(!showGUI) return;
		
		Cursor.lockState = CursorLockMode.None;
		
		GUILayout.Window(10,_windowRect,OnFeedbackGUI,"Give Feedback");
		
		// The popup uses id 11, distinct from the main window's 10, and is modal so the form below
		// cannot be used while it is open.
		if(_showPopup) {
			GUI.BringWindowToFront(11);
			GUI.ModalWindow(11, _popUpRect, OnPopupGUI, "Submit As...");
		}
	}
	
	protected void OnFeedbackGUI(int windowID) {
		GUILayout.BeginVertical(GUILayout.ExpandHeight(true));
		if(_submitting) {
			GUILayout.Label("Submitting... Please wait...");
		} else if(_showSentScreen == false) {
			
			GUILayout.Label("Build: "+BuildInfo.getBuildLevelInfo());
			GUILayout.Label("Found a bug? Have a suggestion? Or want to give a feedback? Great, we are looking forward to read about it. Please fill out the form beneath and submit it. A screenshotPNG and anomynous hardware specs will automatically be attached. Thanks a lot!");
			
			GUILayout.Space(5);
			GUILayout.Label("E-Mail (optional)");
			_contact = GUILayout.TextField(_contact);
			GUILayout.Label("Feedback");
			_feedback = GUILayout.TextArea(_feedback,GUILayout.ExpandHeight(true));
			
			GUILayout.Space(10);
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("Close")) {
				showGUI = false;
			}
			if(GUILayout.Button("Submit")) {
				_showPopup = true;
			}
			GUILayout.EndHorizontal();
			
		} else {
			
			GUILayout.BeginVertical(GUILayout.ExpandHeight(true));
			if(_lastTimeSuccess) {
				
				GUILayout.Label("Your feedback has been submitted!");
				GUILayout.Label("Thank you!");
				
			} else {
				
				GUILayout.Label("Sorry! An error occurred during transmission:");
				GUILayout.Label(_lastError);
				
			}
			GUILayout.EndVertical();
			
			GUILayout.Space(10);
			if(GUILayout.Button("Close")) {
				showGUI = false;
			}
		}
			
		GUILayout.EndVertical();
	}
	
	protected void OnPopupGUI(int wid) {
		
		GUILayout.Space(10);
		// Empty feedback text shows a prompt instead of the Bug and Feedback choice; sendFeedback
		// also ignores empty text.
		if(_feedback == string.Empty) {
			GUILayout.BeginVertical();
			GUILayout.Label("Please include some information on how we can reproduce the error or a general description of the error!");
			if(GUILayout.Button("Close",GUILayout.ExpandWidth(true))) {
				_showPopup = false;
			}
			GUILayout.EndVertical();
		} else {
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			GUILayoutOption[] horOpts = new GUILayoutOption[] { GUILayout.ExpandHeight(true), GUILayout.Width(0.45f*_popUpRect.width) };
			// The chosen button sets isBug, which the connectors map to a category or a type
			// field.
			if(GUILayout.Button("Bug", horOpts)) {
				sendFeedback(_feedback, _contact, true, true);
			}
			if(GUILayout.Button("Feedback", horOpts)) {
				sendFeedback(_feedback, _contact, true, false);
			}
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label(" ",GUILayout.ExpandWidth(true));
			if(GUILayout.Button("Close", GUILayout.Width(50))) {
				_showPopup = false;
			}
			GUILayout.Label(" ",GUILayout.ExpandWidth(true));
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		}
	}
	
	protected void Update() {
		// The key toggles the form; any frame it is hidden also clears the sent screen, so the
		// next opening shows a fresh form.
		if(Input.GetKeyDown(showOnKey)) {
			showGUI = !showGUI;
		}
		
		if(!showGUI) { 
			_showSentScreen = false;
		}
	}
	
	/// <summary>
	/// Every 50 frames, FPS is 50 divided by the real seconds elapsed, unaffected by timescale: 50
	/// frames in 0.8 s gives 62.5.
	/// </summary>
	private IEnumerator updateMetricsCo() {
		while(true) {
			float startTime = Time.realtimeSinceStartup;
			for(int i=0; i<50; ++i) yield return null;
			float delta = Time.realtimeSinceStartup - startTime;
			float fps = 50.0f / delta;
			
			_fpsHistory.AddLast(fps);
			if(_fpsHistory.Count > _fpsHistorySize) {
				_fpsHistory.RemoveFirst();
			}
		}
	}
	
	private void takePerformanceSnapshot() {
		float av = 0;
		// With an empty history min stays float.MaxValue, while avg and cur are 0.
		float min = float.MaxValue;
		foreach(float f in _fpsHistory) {
			av += f;
			min = Mathf.Min(f, min);
		}
		if(_fpsHistory.Count > 0) av /= _fpsHistory.Count;
		float cur = _fpsHistory.Count > 0 ? _fpsHistory.Last.Value : 0f;
		// Indexing QualitySettings.names by the current level gives the active quality preset's
		// name.
		_fpsSnapshot = "FPS metrics: " 
				+ "cur = " + cur + " | "
				+ "avg = " + av + " | "
				+ "min = " + min + " | "
				+ "Quality-Settings: "+QualitySettings.names[QualitySettings.GetQualityLevel()];
			
	}
	
	private string getPerformanceSnapshot () {
		return _fpsSnapshot;
	}
	
	/// <summary>
	/// Multicast delegate; each injector receives the shared string by ref and can append to it.
	/// </summary>
	private GetAdditionalFeedbackInformation _additionalFeedbackCallbacks = null;
	private string _additionalFeedbackString = string.Empty;
	
	public void registerAdditionalFeedbackInjector(GetAdditionalFeedbackInformation m) {
		_additionalFeedbackCallbacks += m;
	}
	public void unregisterAdditionalFeedbackInjector(GetAdditionalFeedbackInformation m) {
		_additionalFeedbackCallbacks -= m;
	}
	
	/// <summary>
	/// One report handed to every active connector; each connector picks the fields and the
	/// screenshot format it sends.
	/// </summary>
	public class FeedbackData {
		public bool isBug;
		public string contact = string.Empty;
		public string feedback = string.Empty;
		public string additionalInfo = string.Empty;
		public string specs = string.Empty;
		public string fps = string.Empty;
		public string log = string.Empty;
		public string version = string.Empty;
		public byte[] screenshotPNG = null;
		public byte[] screenshotJPG = null;
	}
	
	/// <param name="feedback">Feedback</param>
	/// <param name="mail">Mail.</param>
	/// <param name="addScreenshot">If set to <c>true</c> add screenshot.</param>
	/// <param name="isBug">If set to <c>true</c> is bug.</param>
	public void sendFeedback(string feedback, string mail, bool addScreenshot, bool isBug) {
		
		// Empty text is ignored, so no report or coroutine is created.
		if(feedback == string.Empty) return;
		
		_showPopup = false;
		
		// Screenshot buffers, FPS snapshot and injector text come from the last window opening,
		// not from this call.
		FeedbackData data = new FeedbackData() {
			contact = mail,
			additionalInfo = _additionalFeedbackString,
			feedback = feedback,
			fps = getPerformanceSnapshot(),
			isBug = isBug,
			log = getLastLogLines(),
			screenshotPNG = _tmpScreenshotBufferPNG,
			screenshotJPG = _tmpScreenshotBufferJPG,
			specs = SystemSpecs.getInfo(),
			version = BuildInfo.getBuildLevelInfo()
		};
		
		StartCoroutine(sendFeedbackCo(data));
	}
	
	private IEnumerator sendFeedbackCo(FeedbackData data) {
		_submitting = true;
		
		List<IConnector> connectors = getActiveConnectors();
		if(connectors.Count > 0) {
			_lastError = string.Empty;
			int count = 0;
			
			foreach(IConnector con in connectors) {
				if(!con.isActive()) continue;
				// Connectors run one at a time; each is awaited before its error text is read.
				yield return StartCoroutine(con.submitFeedback(data));
				// Errors accumulate, so any connector reporting a non-empty error marks the whole
				// submission failed.
				_lastError += con.getLastError();
				count++;
			}
			
			// Connectors exist but none reports itself active.
			if(count <= 0) {
				_lastError = "No active connector found to submit feedback to!";
				Debug.LogError(_lastError, gameObject);
			}
			
		} else {
			_lastError = "No SendFeedback.IConnector component could be found. Thus the feedback could not be sent!";
		}
		_lastTimeSuccess = _lastError == string.Empty;
		_showSentScreen = true;
		_submitting = false;
		
		if(_lastTimeSuccess) {
			Debug.Log("Successfully sent feedback to developers!");
		}
	}

	private void takeScreenshot() {
		int w = Screen.width;
		int h = Screen.height;
		
		Texture2D tex = new Texture2D(w, h, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        tex.Apply();

		// A 1920x1080 screen at factor 0.5 is scaled to 960x540; fractional sizes are truncated by
		// the int cast.
		TextureScale.Bilinear(tex, (int)(w*screenshotScalingFactor), (int)(h*screenshotScalingFactor));
		
		_tmpScreenshotBufferPNG = tex.EncodeToPNG();
		// PNG goes to the form and JSON connectors, while the JPG at quality 80 is what
		// MantisConnector attaches.
		_tmpScreenshotBufferJPG = tex.EncodeToJPG(80);
		// Only the encoded byte buffers are kept, so the temporary texture is destroyed here.
		Destroy(tex);
	}

}
