using UnityEngine;

public class VideoObject : GARRETRAMonoBehaviour{
	
	public MovieTexture movie;
	public AudioClip alternativeAudioClip;
	[Tooltip("Defines wheter this video is supposed to be skipable or not.")]
	public bool skipable = true;
	public bool pausable = true;
	public Camera subtitleCamera = null;
	
	private AudioSource _audio;
	private bool _isPaused = false;
	private bool _show = false;
	
	protected override void onStart() {
        base.onStart();
		// Without a movie no AudioSource is added, and start, stop and pausePlay return early.
		if (movie == null) {
			Debug.LogError(name + ": There is no movie to be played", this.gameObject);
			return;
		}
		_audio = gameObject.AddComponent<AudioSource>();
		// The alternative clip replaces the movie's own sound.
		_audio.clip = alternativeAudioClip != null ? alternativeAudioClip : movie.audioClip;
		_audio.playOnAwake = false;
		// The volume is read once, so later settings changes do not reach this video.
		_audio.volume = CustomSettings.data.audioGlobalVolume;
		_show = false;
	}
	
	private void OnGUI() {
		if (!_show) {
			return;
		}
		if (movie == null) {
			return;
		}
		// The movie draws behind GUI elements with a lower depth.
		GUI.depth = 1;
		// NOTE: this is needed for subtitles, but works only with the playing videos main camera!
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), movie, ScaleMode.ScaleToFit);
		if (subtitleCamera != null) {
			subtitleCamera.Render();
		}
	}
	
	/// <returns>
	/// Whether the video started playing or not.
	/// </returns>
	public bool start() {
		if (movie == null) {
			return false;
		}
		// If the movie is not ready, nothing plays or shows, and false is returned.
		if (movie.isReadyToPlay) {
			movie.Play();
			_audio.Play();
			_show = true;
			return true;
		}
		return false;
	}
	
	public void pausePlay() {
		if (!pausable || movie == null) {
			return;
		}
		if (_isPaused) {
			movie.Play();
			_audio.UnPause();
			_isPaused = false;
		} else if (movie.isPlaying) {
			movie.Pause();
			_audio.Pause();
			_isPaused = true;
		}
	}

	/// <returns>
	/// Whether the video is skipable.
	/// </returns>
	public bool skip() {
		// This does not check whether the movie is playing. It returns false only when skipping is
		// disabled.
		if (skipable == true) {
			stop();
			return true;
		}
		return false;
	}
	
	public void stop() {
		if (movie == null) {
			return;
		}
		movie.Stop();
		_audio.Stop();
		_isPaused = false;
		_show = false;
	}
	
	/// <returns>
	/// Whether the movie is ready to play.
	/// </returns>
	public bool isReadyToPlay() {
		return movie != null && movie.isReadyToPlay;
	}
	
	/// <returns>
	/// Whether the movie is currently playing.
	/// </returns>
	public bool isPlaying() {
		return movie != null && movie.isPlaying;
	}
	
	/// <returns>
	/// Whether the movie is finished or not.
	/// </returns>
	public bool isFinished() {
		return movie == null || (!movie.isPlaying && !_isPaused);
	}
	
	public bool isPaused() {
		return _isPaused;
	}
}
