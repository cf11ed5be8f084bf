using UnityEngine;

namespace GARRETRA
{
    /// <summary>
    /// Plays a movie as soon as the game object is activated in the scene.
    /// </summary>
    public class VideoObject : GARRETRAMonoBehaviour
    {
        [TooltipAttribute("Defines wheter this video is supposed to be skipable or not.")]
        public bool skipable = true;
        public bool pausable = true;
        public MovieTexture movie;
        /// <summary>
        /// When set, replaces the movie's own audio track.
        /// </summary>
        public AudioClip alternativeAudioClip;
        /// <summary>
        /// Rendered after the movie in every OnGUI pass, so its output appears on top.
        /// </summary>
        public Camera subtitleCamera;

        private AudioSource _audio;
        private bool _isPaused;
        private bool _show;

        /// <summary>
        /// With no movie, no audio source is created. The other methods check movie first and
        /// return early.
        /// </summary>
        protected override void onStart()
        {
            base.onStart();

            if (movie == null)
            {
                Debug.LogError(name + ": There is no movie to be played", gameObject);
                return;
            }

            // - Setup the audio source
            _audio = gameObject.AddComponent<AudioSource>();
            _audio.clip = this.alternativeAudioClip != null ? this.alternativeAudioClip : movie.audioClip;
            _audio.playOnAwake = false;
            _audio.volume = 1;

            // - Deactivate the display
            _show = false;
        }

        private void OnGUI()
        {
            // - If the video is not to be shown, don't show it
            if (_show == false) return;

            if (movie == null) return;

            // - Draw the texture
            GUI.depth = 1;
            // ScaleToFit keeps the movie's aspect ratio within the full screen.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), movie, ScaleMode.ScaleToFit);

            if (subtitleCamera != null)
                subtitleCamera.Render();
        }

        /// <summary>
        /// Begins showing and playing this video if it is ready or not playing already.
        /// </summary>
        public bool start()
        {
            if (movie == null) return false;

            // A movie that is not ready yet starts nothing and returns false.
            if (movie.isReadyToPlay)
            {
                movie.Play();
                _audio.Play();
                _show = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pauses and continues playing if necessary.
        /// </summary>
        public void pausePlay()
        {
            if (pausable == false) return;
            if (movie == null) return;

            // The movie and its audio source are paused or resumed together; only a playing movie
            // pauses.
            if (_isPaused)
            {
                movie.Play();
                _audio.UnPause();
                _isPaused = false;
            }
            else if (movie.isPlaying)
            {
                movie.Pause();
                _audio.Pause();
                _isPaused = true;
            }
        }

        /// <summary>
        /// Skips this movie, if it is skipable.
        /// </summary>
        /// <returns>True, if it worked and the video has been skiped.</returns>
        public bool skip()
        {
            if (skipable)
            {
                // Stopping is final; the movie is hidden and cannot resume.
                stop();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops the video, and thereby can't be continued again.
        /// </summary>
        public void stop()
        {
            if (movie == null) return;

            movie.Stop();
            _audio.Stop();
            _isPaused = false;

            _show = false;
        }

        /// <summary>
        /// Checks wheter the video is ready to be played.
        /// </summary>
        public bool isReadyToPlay()
        {
            return movie != null ? movie.isReadyToPlay : false;
        }

        /// <summary>
        /// Checks wheter the movie object is playing or not.
        /// </summary>
        public bool isPlaying()
        {
            return movie != null ? movie.isPlaying : false;
        }

        /// <summary>
        /// Checks wheter the video is finished playing or not.
        /// </summary>
        public bool isFinished()
        {
            // A paused movie does not count as finished, so callers keep waiting during a pause. A
            // movie that never started counts as finished.
            return movie == null || (movie.isPlaying == false && _isPaused == false);
        }

        /// <summary>
        /// Checks wheter the video is currently paused.
        /// </summary>
        public bool isPaused()
        {
            return _isPaused;
        }
    }
}
