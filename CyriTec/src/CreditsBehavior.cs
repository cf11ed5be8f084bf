/*
 * Scrolls a credits text upward and then loads a follow-up level. onStart reads the text from
 * creditsFile and records the start time. Update waits startDelay seconds, then moves the
 * container up each frame at normal or fast-forward speed until its y reaches its own height. It
 * then waits endingDelay seconds and loads the next level. The skip keys work only after
 * doNotAllowSkipTime seconds, but the back button can load the next level at any time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsBehavior : GARRETRAMonoBehaviour {

	public RectTransform creditsContainer;
	public Text creditsText;
	public CyriTec.UIButton backButton;

	public string creditsFile = "credits.txt";
	public string levelToLoadAfter = string.Empty;

	[Header("Timing and speed")]
	public float doNotAllowSkipTime = 20;
	public float startDelay = 2f;
	public float endingDelay = 3f;
	public float normalSpeed = 10f;
	public float fastForwardSpeed = 50f;

	[Header("Controls")]
	public KeyCode fastForwardKey = KeyCode.DownArrow;
	public KeyCode skipKey = KeyCode.Escape;
	public KeyCode skipKey2 = KeyCode.Space;

	string _credits = string.Empty;
	float _startTime = -1f;
	float _endTime = -1f;
	bool _started = false;
	
	protected override void onStart() {
		base.onStart();

		loadCredits();
		if (creditsText != null) {
			creditsText.text = _credits;
		}

		_startTime = Time.time;

		if (backButton != null) {
			backButton.registerOnInput(onBackPressed);
		}
	}

	private void onBackPressed(byte value) {
		loadNextLevel();
	}

	void loadCredits() {
		string contents = HelperFunctions.readFile(creditsFile);
		if (contents != string.Empty) {
			_credits = contents;
		} else {
			// An empty read result counts as not found.
			_credits = "<Not Found>";
		}
	}

	void Update() {
		// This check comes before the start-delay gate, so skipping also works while the credits
		// have not started moving.
		if (Time.time - _startTime > doNotAllowSkipTime) {
			if (getSkipKey()) {
				loadNextLevel();
			}
		}

		if (!_started) {
			if (Time.time - _startTime > startDelay) {
				_started = true;
			}
			return;
		}
		// For example, with a start y of 0, a height of 800 and a normalSpeed of 10, the scroll
		// takes 80 seconds.
		if (creditsContainer.anchoredPosition.y < creditsContainer.rect.height) {
			var newPos = creditsContainer.anchoredPosition;
			newPos.y += (getFastForwardKey() ? fastForwardSpeed : normalSpeed)*Time.deltaTime;
			creditsContainer.anchoredPosition = newPos;
		} else {
			// _endTime is recorded only once, at the first frame the scroll has finished, so
			// endingDelay counts from that frame.
			if (_endTime < 0) {
				_endTime = Time.time;
			}
			if (Time.time-_endTime > endingDelay) {
				loadNextLevel();
			}
		}
	}

	void loadNextLevel() {
		// With an empty level name nothing loads, so Update keeps calling this every frame after
		// the ending delay.
		if (levelToLoadAfter != string.Empty) {
			Application.LoadLevel(levelToLoadAfter);
		}
	}

	bool getSkipKey() {
		return Input.GetKeyDown(skipKey) || Input.GetKeyDown(skipKey2);
	}

	bool getFastForwardKey() {
		return Input.GetKey(fastForwardKey);
	}
}
