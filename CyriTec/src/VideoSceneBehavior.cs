/*
 * Plays the listed videos in order, waiting the set delay before each start and polling every
 * quarter second until it finishes, while Update passes the pause and skip keys to the current
 * video. After the list ends it stops the last video and loads the next level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VideoSceneBehavior : GARRETRAMonoBehaviour{

    [Tooltip("A gameobject that gets activated as the current video gets paused.")]
    public GameObject activateOnPause;

    private VideoObject _curVideo;
	[Tooltip("The delay before each video is started in seconds.")]
	public float videoPlayDelay = 1f;
	[Tooltip("A list of game objects that have the video object component.")]
	public List<VideoObject> videoObjects = new List<VideoObject>();
	[Tooltip("The level string that is to be loaded after showing all videos.")]
	public string nextLevel = string.Empty;

    protected override void onAwake()
    {
        base.onAwake();
        if (activateOnPause != null)
        {
            activateOnPause.SetActive(false);
        }
		StartCoroutine(playVideos());
	}

    private void Update()
    {
        if (_curVideo == null)
        {
            return;
        }

        if (Input.GetKeyDown(Config.data.pauseKey))
        {
            _curVideo.pausePlay();
            if (activateOnPause != null)
            {
                // Shows the video's own pause state, since pausePlay ignores the key when the
                // video is not pausable or not playing.
                activateOnPause.SetActive(_curVideo.isPaused());
            }
        }

        if (_curVideo.skipable && _curVideo.isPlaying() && Input.GetKeyDown(Config.data.skipKey))
        {
            _curVideo.skip();
        }
    }
	
	private IEnumerator playVideos() {
		foreach (VideoObject vO in videoObjects) {
			if (_curVideo != null) {
				_curVideo.stop();
			}
			_curVideo = vO;
			yield return new WaitForSeconds(videoPlayDelay);
			_curVideo.start();
			// A paused video is not finished, so pausing holds the sequence; skipping ends this
			// wait because stop clears the pause flag.
			while (_curVideo != null && !_curVideo.isFinished()) {
				yield return new WaitForSeconds(0.25f);
			}
		}
		Debug.Log("All videos done! Moving to next scene...");
		if (_curVideo != null) {
			_curVideo.stop();
		} else {
			Debug.LogWarning("There was no current video in the video scene behavior found, could it be that the list is not set correctly?");
		}
		toNextLevel();
	}
	
	private void toNextLevel() {
		// An empty name loads no level.
		if (nextLevel != string.Empty) {
			Application.LoadLevel(nextLevel);
		}
	}
}
